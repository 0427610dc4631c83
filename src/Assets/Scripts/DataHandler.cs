/*
 * Loads every sprite under Resources "Sprites" and parses the "Objects/Object Data" text into a
 * token array per object when the component wakes. It then builds placeable GameObjects from those
 * tokens on request. Other scripts find it at runtime to fetch sprites, default objects and the
 * id-to-object map that GetObjectIds fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataHandler : MonoBehaviour
{
    public Dictionary<string, Sprite> objectSprites = new Dictionary<string, Sprite>();
    public Dictionary<string, string[]> objectPrefabs = new Dictionary<string, string[]>();
    public Dictionary<int, LevelObject> objectIDs = new Dictionary<int, LevelObject>();

    private void Awake()
    {
        Sprite[] levelSprites = Resources.LoadAll<Sprite>("Sprites");
        foreach (Sprite sprite in levelSprites)
        {
            // Dictionary.Add throws on a repeated key, so two sprites sharing a name stop the
            // load.
            objectSprites.Add(sprite.name, sprite);
        }

        TextAsset defaultObjectData = Resources.Load("Objects/Object Data") as TextAsset;
        // Splitting on both braces makes even entries the text before a block (the name) and odd
        // entries the block body; e.g. "Ground={a b}" gives ["Ground=", "a b", ""], and stopping
        // at Length - 1 skips the trailing piece.
        string[] defaultObjectDataRaw = defaultObjectData.text.Split('{', '}');
        for (int i = 0; i < defaultObjectDataRaw.Length - 1; i += 2)
        {
            string name = defaultObjectDataRaw[i].Trim(' ', '=', '\n').Trim();
            // Spaces also split tokens, so a vector value read by stringToV2 must be written
            // without spaces, e.g. "(16,16)".
            string[] vars = defaultObjectDataRaw[i + 1].Split(new char[] { '\n', ' ', '=' }, StringSplitOptions.RemoveEmptyEntries);
            for(int j = 0; j < vars.Length; j++)
            {
                vars[j].Trim();
            }
            objectPrefabs.Add(name, vars);
        }
    }

    public GameObject loadDefaultObject(string name)
    {
        string[] vars = objectPrefabs[name];
            
        GameObject prefab = new GameObject();
        prefab.AddComponent<SpriteRenderer>();
        prefab.GetComponent<SpriteRenderer>().sprite = getSprite(vars[2].Trim());
        prefab.AddComponent<BoxCollider2D>();
        // Sizes and offsets are divided by 16, so a stored "(16,8)" becomes a (1, 0.5) collider.
        prefab.GetComponent<BoxCollider2D>().size = stringToV2(vars[6]) / 16f;
        prefab.GetComponent<BoxCollider2D>().offset = stringToV2(vars[8]) / 16f;
        prefab.AddComponent<LevelObject>();
        prefab.GetComponent<LevelObject>().editorVars = new string[] {vars[12], vars[14]};
        prefab.layer = int.Parse(vars[10]);
        return prefab;
    }
    
    public Sprite getSprite(string name)
    {
        return objectSprites[name];
    }

    public Vector2 stringToV2(string v)
    {
        string[] split = v.Split(new char[] { ',', '(', ')' }, StringSplitOptions.RemoveEmptyEntries);
        return new Vector2(float.Parse(split[0]), float.Parse(split[1]));
    }

    public void GetObjectIds(GameObject levelHeader)
    {
        // The map is cleared first so ids from a previous level don't linger; every child needs a
        // LevelObject with a unique id, or Add throws.
        objectIDs.Clear();
        foreach(Transform child in levelHeader.transform) {
            objectIDs.Add(child.GetComponent<LevelObject>().id, child.GetComponent<LevelObject>());
        }
    }
}
