/*
 * Holds a placed object's level state: its id, the ids of children it controls, toggle behaviour,
 * activation flags, tangibility and clone layer. compile flattens that state into a '|'-terminated
 * string. activateButton swaps the pressed sprite and, through toggleAll, flips tangibility or
 * clone layer on each child looked up in DataHandler.objectIDs, so that map must be filled before
 * a button is used.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelObject : MonoBehaviour
{
    public int id;
    public string[] editorVars;
    public List<int> children = new List<int>();
    public string toggleType = "Tangible";
    public string activated = "0";
    public string toggle = "1";
    public string cloneLayer = "Both";
    public int tangible = 1;
    public Vector3 exactPos;

    /// <summary>
    /// Fields come out in a fixed order, each followed by '|': name, position, layer, sprite, clone
    /// layer, id, children, toggle type, activated, toggle, tangible.
    /// </summary>
    public string compile()
    {
        string compiled = string.Empty;
        compiled += fixVar(gameObject.name);
        // "f5" gives five decimals per axis inside Vector3's parenthesised form.
        compiled += fixVar(transform.position.ToString("f5"));
        compiled += fixVar(gameObject.layer.ToString());
        compiled += fixVar(GetComponent<SpriteRenderer>().sprite.name);
        compiled += fixVar(cloneLayer);
        compiled += fixVar(id.ToString());
        compiled += fixVar(ListToString(children));
        compiled += fixVar(toggleType);
        compiled += fixVar(activated);
        compiled += fixVar(toggle);
        compiled += fixVar(tangible.ToString());
        return compiled;
    }

    private string fixVar(string var)
    {
        return var + '|';
    }

    public void SpecialCollision(string type, Movement activator)
    {
        if(type == "Spring")
        {
            activator.hitSpring();
        } else if(type == "Exit")
        {
            FindObjectOfType<LevelHandler>().nextLevel();
            activator.GETOUT = true;
        }
    }

    public void activateButton()
    {
        DataHandler dataHandler = FindObjectOfType<DataHandler>();
        Sprite buttonImg = GetComponent<SpriteRenderer>().sprite;
        if (activated == "0") {
            activated = "1";
            // Pressing appends "_pressed" to the sprite name; releasing removes the last 8
            // characters, that suffix's length, so "button" becomes "button_pressed" and then
            // "button" again. With toggle other than "1" the button stays pressed.
            GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(buttonImg.name + "_pressed");
            toggleAll();
        }
        else if(toggle == "1") {
            activated = "0";
            GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(buttonImg.name.Remove(buttonImg.name.Length - 8, 8));
            toggleAll();
        }
    }

    private void toggleAll()
    {
        // A toggle type of "null" turns off effects on children.
        if (toggleType != "null")
        {
            DataHandler dataHandler = FindObjectOfType<DataHandler>();
            foreach (int each in children)
            {
                LevelObject child = dataHandler.objectIDs[each];
                // Abs(t - 1) maps 1 to 0 and 0 to 1.
                if (toggleType == "Tangible") child.setTangible(Mathf.Abs(child.tangible - 1));
                else if (toggleType == "Clone")
                {
                    // Any layer other than "Clone", including "Both", becomes "Clone".
                    child.cloneLayer = child.cloneLayer == "Clone" ? "Player" : "Clone";
                    child.updateShader(child.tangible, child.cloneLayer);
                }
            }
        }
    }

    public void setChildren(List<GameObject> objects)
    {
        foreach(GameObject each in objects)
        {
            // Ids are appended without checking for repeats; a repeated id toggles that child
            // twice per press.
            children.Add(each.GetComponent<LevelObject>().id);
        }
    }

    public void setTangible(int a)
    {
        tangible = a;
        Color visibility = GetComponent<Renderer>().material.color;
        // Only alpha changes: 1 when tangible, 0.5 when not.
        visibility.a = a != 0 ? 1 : 0.5f;
        GetComponent<Renderer>().material.SetColor("_Color", visibility);
    }

    string ListToString<T>(List<T> list)
    {
        string listString = string.Empty;
        foreach(T element in list)
        {
            listString += $"{element},";
        }
        // e.g. [3, 7] gives "3,7" and an empty list gives "".
        return listString.TrimEnd(',');
    }

    public void updateShader(int a, string newCloneLayer = "Both")
    {
        this.tangible = a;
        this.cloneLayer = newCloneLayer;
        // Blue stays 1, so "Player" gives magenta, "Clone" cyan, "Both" white and any other value
        // blue, each at half alpha when intangible.
        Color visibility = new Color(1, 1, 1, 1);
        visibility.a = a != 0 ? 1 : 0.5f;
        visibility.r = cloneLayer == "Player" ? 1 : 0;
        visibility.g = cloneLayer == "Clone" ? 1 : 0;
        if(cloneLayer == "Both")
        {
            visibility.r = 1;
            visibility.g = 1;
        }
        GetComponent<Renderer>().material.SetColor("_Color", visibility);
    }
}
