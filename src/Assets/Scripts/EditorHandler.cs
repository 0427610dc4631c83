/*
 * Drives the level editor each frame. It snaps a cursor to a grid, highlights hovered and selected
 * objects through the material's "_MouseOver" float, and places objects while the left button is
 * dragged. Shift with left click selects, control with left click links children, the right button
 * moves the selection or pans the camera, and Delete removes the selection. UI controls call
 * ChangeEditorVariable, which stores values in private fields that placement and the direct editor
 * read. When exactly one object is selected, updateDirectEditor copies it into the UI once and
 * then writes the UI values back into it every frame.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class EditorHandler : MonoBehaviour
{
    /// <summary>
    /// Name of the Object Data entry placed on left click; it also becomes the new object's name.
    /// </summary>
    private string selectedObject = "Ground";
    private string selectedSprite = string.Empty;
    private string selectedCloneLayer = "Both";
    private string levelName;
    private string toggleType = "Tangible";
    private int tangible = 1;

    private int selectedLayer = -1;
    /// <summary>
    /// Next id given to a placed object; after a load it restarts one above the highest id in the
    /// level.
    /// </summary>
    private int curId;
    public GameObject mouse;
    private Sprite[] sprites;
    private Dictionary<string, int> spriteNameIndex = new Dictionary<string, int>() {{"Ground", 0}, {"Spike", 2}, {"Spring", 3}};
    private LoadLevel levelLoader = new LoadLevel();
    public GameObject levelHeader;
    public GameObject cam;
    private Rect viewRectSize;
    private float snapDistance = 0.5f;
    private DataHandler dataHandler;
    private List<GameObject> selectedObjects = new List<GameObject>();
    private List<GameObject> lastSelectedObjects = new List<GameObject>();
    private List<GameObject> lastHovered = new List<GameObject>();
    private Vector2 lastClickSelect;
    private Vector2 editorOffset = new Vector2();
    private Vector2 objectPos = new Vector2();
    public Shader outlineShader;
    [Range(1, 10)]
    public float dragSensitivity;
    public GameObject grid;
    /// <summary>
    /// Snapped positions already filled during the current left drag, so holding the button over a
    /// cell places only one object there; cleared on release.
    /// </summary>
    private List<Vector2> dragPlacePos = new List<Vector2>();
    public UIData DirectEditorUI;
    /// <summary>
    /// True while exactly one object is selected, which makes each Update push the editor fields
    /// into that object.
    /// </summary>
    private bool linkedToObject = false;

    private void Awake()
    {
        dataHandler = FindObjectOfType<DataHandler>();
        sprites = Resources.LoadAll<Sprite>("Sprites");
        levelLoader.LevelHeader = levelHeader;
        viewRectSize = cam.GetComponent<Camera>().rect;
    }

    private void Update()
    {
        Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2 snappedMousePos = snap2D(mousePos, snapDistance);
        // editorOffset holds half the typed value, so a typed X offset of 16 becomes 8 and shifts
        // the cursor by 0.5.
        snappedMousePos += editorOffset / 16f;
        mouse.transform.position = snappedMousePos;
        Vector2 viewPortPos = Camera.main.ScreenToViewportPoint(Input.mousePosition);

        Vector2 lastClickSelectDiff = mousePos - lastClickSelect;
        Vector2 lastClickSelectMid = (mousePos + lastClickSelect) / 2f;
        // The thin box starts at the anchor's height, spans the horizontal gap between anchor and
        // mouse, and sweeps down by the vertical gap, so with the mouse below the anchor it covers
        // the dragged rectangle; the extra 0.01 keeps a zero-width drag from giving a zero-size
        // box.
        RaycastHit2D[] objs = Physics2D.BoxCastAll(new Vector2(lastClickSelectMid.x, lastClickSelect.y), new Vector2(Mathf.Abs(lastClickSelectDiff.x) + 0.01f, 0.01f), 0f, Vector2.down, -lastClickSelectDiff.y);
        // A very short ray finds the colliders under the cursor point itself.
        RaycastHit2D[] hovered = Physics2D.RaycastAll(mousePos, Vector2.up, 0.0001f);
        List<RaycastHit2D> totalHovered = hovered.ToList();

        if (Input.GetMouseButton(0) || Input.GetMouseButtonUp(0))
        {
            // During a shift drag the box hits join the point hits, skipping any object the point
            // ray already found.
            if (Input.GetKey("left shift"))
            {
                List<GameObject> hoveredGameObjects = new List<GameObject>();
                foreach (RaycastHit2D hover in totalHovered)
                {
                    hoveredGameObjects.Add(hover.collider.gameObject);
                }
                foreach (RaycastHit2D obj in objs)
                {
                    if (!hoveredGameObjects.Contains(obj.collider.gameObject))
                    {
                        totalHovered.Add(obj);
                    }
                }
            }
        }

        List<GameObject> hoveredObjsNow = new List<GameObject>();

        foreach(GameObject selectedObj in selectedObjects)
        {
            selectedObj.GetComponent<Renderer>().material.SetFloat("_MouseOver", 1);
        }

        // Hovering an already selected object clears its outline, showing which objects a shift
        // release would deselect.
        foreach (RaycastHit2D hits in totalHovered)
        {
            if(hits.collider != null)
            {
                if (!selectedObjects.Contains(hits.collider.gameObject))
                {
                    hoveredObjsNow.Add(hits.collider.gameObject);
                    hits.collider.GetComponent<Renderer>().material.SetFloat("_MouseOver", 1);
                }
                else
                {
                    hits.collider.GetComponent<Renderer>().material.SetFloat("_MouseOver", 0);
                }
            }
        }

        // The two loops below turn off outlines left from last frame on objects that are now
        // neither hovered nor selected.
        foreach(GameObject hoveredOrSelectedObj in lastHovered)
        {
            if(!hoveredObjsNow.Contains(hoveredOrSelectedObj) && !selectedObjects.Contains(hoveredOrSelectedObj))
            {
                hoveredOrSelectedObj.GetComponent<Renderer>().material.SetFloat("_MouseOver", 0);
            }
        }

        foreach (GameObject selectedObj in lastSelectedObjects)
        {
            if (!hoveredObjsNow.Contains(selectedObj) && !selectedObjects.Contains(selectedObj))
            {
                selectedObj.GetComponent<Renderer>().material.SetFloat("_MouseOver", 0);
            }
        }

        lastHovered = hoveredObjsNow;
        // A copy is stored because selectedObjects is changed in place later, and keeping the same
        // list would hide those changes from the next frame's comparison.
        lastSelectedObjects = new List<GameObject>(selectedObjects);

        if(linkedToObject)
        {
            // Uses the default fetch of 1, so the UI values overwrite this object's tangibility,
            // layers, sprite and position every frame.
            updateDirectEditor(selectedObjects[0]);
        }
        if(Input.GetMouseButtonDown(0))
        {
            if(Input.GetKey(KeyCode.LeftShift))
            {
                // Anchor of the shift selection rectangle used by the box cast above.
                lastClickSelect = mousePos;
            }
            else if (Input.GetKey(KeyCode.LeftControl))
            {
                // Appends the ids of the current selection to the first hovered object's children,
                // which its button toggle later acts on.
                if(hoveredObjsNow.Count > 0) hoveredObjsNow[0].GetComponent<LevelObject>().setChildren(selectedObjects);
            }
            
        }
        //  Object placement
        if (Input.GetMouseButton(0) && !Input.GetKey(KeyCode.LeftShift) && !Input.GetKey(KeyCode.LeftControl) && viewPortPos.x > viewRectSize.yMin && viewPortPos.y > viewRectSize.yMin && viewPortPos.x < viewRectSize.xMax - viewRectSize.width * 0.2f && viewPortPos.y < viewRectSize.yMax - viewRectSize.height * 0.1f && !dragPlacePos.Contains(snappedMousePos))
        {
            GameObject obj = dataHandler.loadDefaultObject(selectedObject);
            LevelObject objLevelObj = obj.GetComponent<LevelObject>();
            
            // Parenting under levelHeader makes the object part of the level that saving and
            // GetObjectIds work on.
            obj.transform.SetParent(levelHeader.transform);
            obj.name = selectedObject;
            obj.transform.position = snappedMousePos;
            objLevelObj.exactPos = snappedMousePos;
            // An empty sprite and layer -1 mean the UI never set them, so the defaults from Object
            // Data stay.
            if(selectedSprite != string.Empty) obj.GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(selectedSprite.Trim());
            if(selectedLayer != -1) obj.layer = selectedLayer;
            objLevelObj.id = curId;
            curId++;
            // Sets tangibility and clone layer and colours the object to match before the outline
            // shader is assigned.
            objLevelObj.updateShader(tangible, selectedCloneLayer);
            objLevelObj.toggleType = toggleType;
            obj.GetComponent<Renderer>().material.shader = outlineShader;

            dragPlacePos.Add(snappedMousePos);
        }

        //  Object selection
        if (Input.GetMouseButtonUp(0))
        {
            if (Input.GetKey(KeyCode.LeftShift))
            {
                // Each hovered object toggles in or out of the selection; a shift release over
                // nothing clears it.
                if(totalHovered.Count > 0) {
                    foreach (RaycastHit2D hits in totalHovered) {
                        if (!selectedObjects.Contains(hits.collider.gameObject))
                        {
                            selectedObjects.Add(hits.collider.gameObject);
                        }
                        else
                        {
                            selectedObjects.Remove(hits.collider.gameObject);
                        }
                    }
                } else {
                    selectedObjects.Clear();
                }
            }

            if(selectedObjects.Count == 1)
            {
                linkedToObject = true;
                // Fetch 0 fills the UI from the newly linked object, so the per-frame push starts
                // from its own values.
                updateDirectEditor(selectedObjects[0], 0);
            } else {
                linkedToObject = false;
            }

            dragPlacePos.Clear();
        }

        //  Object moving and camera dragging
        if (Input.GetMouseButton(1))
        {
            // Mouse deltas scaled down by dragSensitivity (1 to 10) give this frame's move.
            Vector3 cursor = new Vector3(Input.GetAxis("Mouse X"), Input.GetAxis("Mouse Y"), 0) / dragSensitivity;
            if (Input.GetKey(KeyCode.LeftShift))
            {
                foreach (GameObject each in selectedObjects)
                {
                    LevelObject eachLevelObj = each.GetComponent<LevelObject>();
                    // exactPos gathers the unsnapped motion, so small moves add up across frames
                    // instead of being rounded away each frame.
                    eachLevelObj.exactPos += cursor;
                    each.transform.position = snap2D(eachLevelObj.exactPos, snapDistance);
                }
                if(selectedObjects.Count == 1)
                {
                    updateDirectEditor(selectedObjects[0], 0);
                }
            }
            else
            {
                Camera.main.transform.position -= cursor;
                Vector3 camPos = Camera.main.transform.position;
                // The grid shifts by the camera position modulo 2.5, so it repeats every 2.5 units
                // and looks endless; e.g. camera x 6 puts it at local x -1.
                grid.transform.localPosition = -new Vector3(camPos.x % 2.5f, camPos.y % 2.5f, -10.11f);
            }
        }
        if(Input.GetMouseButtonUp(1) && Input.GetKey(KeyCode.LeftShift))
        {
            foreach (GameObject each in selectedObjects)
            {
                LevelObject eachLevelObj = each.GetComponent<LevelObject>();
                // Resetting exactPos to the snapped position makes the next drag start from the
                // grid.
                eachLevelObj.exactPos = each.transform.position;
            }
        }

        //  Deleting objects
        if (Input.GetKeyDown("delete"))
        {
            foreach (GameObject each in selectedObjects)
            {
                Destroy(each);
            }
            // Clearing the selection and the link alongside stops the direct editor from writing
            // to the destroyed objects.
            selectedObjects.Clear();
            lastHovered.Clear();
            linkedToObject = false;
        }

        if(Input.GetKeyDown("h")) {
            // The help box exists only while H is held; on release it is found by name and
            // destroyed.
            GameObject helpBox = new GameObject();
            helpBox.transform.SetParent(GameObject.Find("Canvas").transform);
            helpBox.transform.localPosition = new Vector3(-112.5f, 13.5f, 0f);
            helpBox.name = "Help Box";
            Text hText = helpBox.AddComponent<Text>();
            hText.fontSize = 22;
            hText.font = Resources.GetBuiltinResource<Font>("Arial.ttf");
            hText.text = Resources.Load<TextAsset>("Text/help").text;
            helpBox.GetComponent<RectTransform>().sizeDelta = new Vector2(600, 350);
        } else if (Input.GetKeyUp("h")) {
            Destroy(GameObject.Find("Help Box"));
        }
    }

    /// <summary>
    /// UI callback that branches on the exact runtime type and the GameObject name of the calling
    /// control, so a renamed control matches no branch and does nothing.
    /// </summary>
    public void ChangeEditorVariable(MonoBehaviour uiAspect)
    {
        string objName = uiAspect.name;
        if(uiAspect.GetType() == typeof(Dropdown))
        {
            Dropdown dropdown = (Dropdown)uiAspect;
            if(objName == "Objects") {
                selectedObject = dropdown.options[dropdown.value].text;
                // A temporary object is built only to read the entry's defaults into the UI with
                // fetch -1, then destroyed.
                GameObject o = dataHandler.loadDefaultObject(selectedObject);
                updateDirectEditor(o, -1);
                Destroy(o);
                mouse.GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(dataHandler.objectPrefabs[selectedObject][2].Trim());
            }
            else if(objName == "ToggleType") toggleType = dropdown.options[dropdown.value].text;
            else if(objName == "InteractionLayer") selectedCloneLayer = dropdown.options[dropdown.value].text;
        }
        else if(uiAspect.GetType() == typeof(InputField))
        {
            InputField inputField = (InputField)uiAspect;
            if(objName == "LevelName") levelName = inputField.text;
            else if(objName == "Snap") {
                // A typed 0 becomes 0.001 and the result is divided by 16, so typing 8 gives a
                // snap of 0.5.
                snapDistance = float.Parse(inputField.text) != 0 ? float.Parse(inputField.text) : 0.001f;
                snapDistance /= 16f; 
            }
            else if(objName == "SpriteName") selectedSprite = inputField.text != string.Empty ? inputField.text : "objects_0";
            else if(objName == "Layer") selectedLayer = inputField.text != string.Empty ? int.Parse(inputField.text) : 9;

            else if(objName == "YOffset") editorOffset.y = float.Parse(inputField.text) / 2;
            else if(objName == "XOffset") editorOffset.x = float.Parse(inputField.text) / 2;

            else if(objName == "Y") objectPos.y = float.Parse(inputField.text) / 2;
            else if(objName == "X") objectPos.x = float.Parse(inputField.text) / 2;
        }
        else if(uiAspect.GetType() == typeof(Toggle))
        {
            Toggle toggle = (Toggle)uiAspect;
            if(objName == "Tangibility")
            {
                tangible = !toggle.isOn ? 0 : 1;
            }
        }
        else if(uiAspect.GetType() == typeof(Button))
        {
            if (objName == "Save") levelLoader.saveLevel(levelName);
            else if (objName == "Load")
            {
                levelLoader.loadLevel(levelName, null);
                try
                {
                    // The next id continues from the highest id DataHandler holds after the load;
                    // Max throws InvalidOperationException on an empty key set, which restarts
                    // numbering at 0.
                    curId = dataHandler.objectIDs.Keys.Max() + 1;
                } catch (InvalidOperationException)
                {
                    curId = 0;
                }
            }
            else if (objName == "Exit") SceneManager.LoadSceneAsync("Main");
        }
    }

    /// <summary>
    /// fetch 1 writes the editor fields into obj, 0 reads obj into the UI, and -1 does that read
    /// and also fills offset and snap from obj's editorVars.
    /// </summary>
    private void updateDirectEditor(GameObject obj, int fetch = 1)
    {
        LevelObject levelObj = obj.GetComponent<LevelObject>();
        if (fetch == 1)
        {
            levelObj.tangible = tangible;
            levelObj.toggleType = toggleType;
            levelObj.cloneLayer = selectedCloneLayer;
            obj.transform.position = new Vector3(objectPos.x, objectPos.y, 0f);
            obj.GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(selectedSprite);
            obj.layer = selectedLayer;
        }
        else if(fetch == 0)
        {
            DirectEditorUI.tangibility.isOn = intToBool(levelObj.tangible);
            // FindIndex gives -1 when no option text matches.
            DirectEditorUI.toggleType.value = DirectEditorUI.toggleType.options.FindIndex(option => option.text == levelObj.toggleType);
            DirectEditorUI.interactionLayer.value = DirectEditorUI.interactionLayer.options.FindIndex(option => option.text == levelObj.cloneLayer);
            DirectEditorUI.sprite.text = obj.GetComponent<SpriteRenderer>().sprite.name;
            DirectEditorUI.baseLayer.text = obj.layer.ToString();
            // Positions are shown doubled, the inverse of the halving in ChangeEditorVariable.
            DirectEditorUI.xPos.text = (obj.transform.position.x * 2).ToString();
            DirectEditorUI.yPos.text = (obj.transform.position.y * 2).ToString();
        } 
        else if (fetch == -1)
        {
            updateDirectEditor(obj, 0);
            Vector2 v = dataHandler.stringToV2(levelObj.editorVars[0]);
            DirectEditorUI.xOffset.text = v.x.ToString();
            DirectEditorUI.yOffset.text = v.y.ToString();
            // editorVars holds tokens 12 and 14 of the object's Object Data entry.
            DirectEditorUI.snap.text = levelObj.editorVars[1];
        }
    }

    private Sprite GetSprite(string name)
    {
        return sprites[spriteNameIndex[name]];
    }

    private float round(float v, float r)
    {
        // Rounds to the nearest multiple of r; e.g. v 1.3 with r 0.5 gives Mathf.Round(2.6) = 3,
        // so 1.5.
        return Mathf.Round(v / r) * r;
    }

    private Vector3 snap2D(Vector2 pos, float snap, float z = 0)
    {
        return new Vector3(round(pos.x, snapDistance), round(pos.y, snapDistance), z);
    }

    private bool intToBool(int x)
    {
        // Any value of 1 or above counts as true, so tangible 2 also shows as on.
        return x >= 1;
    }
}
