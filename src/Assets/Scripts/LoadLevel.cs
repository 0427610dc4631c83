using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System;
using System.Globalization;

/// <summary>
/// Saves each child of the "Level" object as one '|'-separated line, and rebuilds a level from such
/// lines under LevelHeader.
/// </summary>
public class LoadLevel {

    public GameObject LevelHeader;

	public LoadLevel() {}

	public void saveLevel(string levelName) { // Methodology: Create a file. Add every GameObject's properties in the Level folder into that file, in a format that can be transfered back.
		GameObject levelParent = GameObject.Find("Level");
		List<string> lines = new List<string>();

        foreach (Transform child in levelParent.transform) {
            lines.Add(child.GetComponent<LevelObject>().compile());
        }

        string path = Application.dataPath + "/Resources/Levels/" + levelName + ".txt"; // Change this to be wherever you want

		if(!Directory.Exists(Application.dataPath + "/Resources/Levels")) { // Makes sure the "Resources/Levels" folder exists.
			Directory.CreateDirectory(Application.dataPath + "/Resources/Levels");
		}

        if (!File.Exists (path)) { // If the file doesn't already exist, create the file.
            File.WriteAllText (path, string.Empty);
		} 
		
		// StreamWriter opened this way truncates the file, so saving replaces any previous
		// contents of the level.
		StreamWriter writer = new StreamWriter(path);
		foreach(string line in lines) {
			writer.WriteLine(line);
		}
		writer.Close();
	}

	public bool loadLevel(string levelName, LevelHandler levelHandler = null) { // Returns false when there is no such level.
        // Destroy only takes effect at the end of the frame, so the old objects stay attached
        // until DetachChildren below. Otherwise GetObjectIds would still see them next to the new
        // ones.
        foreach (Transform child in LevelHeader.transform) { // Destroy all objects in the level.
            GameObject.Destroy(child.gameObject);
        }
		LevelHeader.transform.DetachChildren(); // Detach everything from the level parent so we dont have parents of parents.

		DataHandler dataHandler =  GameObject.FindObjectOfType<DataHandler>(); // The data handler has a large dictionary with needed info about each object, like a string with its name, etc. This will be needed later.

		string path = "Levels/" + levelName;
		string stringData = null;
		try {
			// A missing asset makes Resources.Load return null. Reading .text then throws, which
			// sends control to the plain-file fallback.
			TextAsset fileLoad = (TextAsset)Resources.Load(path); // Load the level in.
			stringData = fileLoad.text;

		} catch {
			try { // Try if it is a file instead of an asset
				Debug.Log(Application.dataPath + "/" + path + ".txt");
				StreamReader reader = new StreamReader(Application.dataPath + "/Resources/" + path + ".txt");
				stringData = reader.ReadToEnd();
				Debug.Log(stringData);

            } catch {
				Debug.Log("Not a valid level name");
				Debug.Log("Assets/Resources/" + path);
				return false;
			}
		}
        
		if(stringData != null) {
            
			// Each line needs at least 11 fields. Column 6 is a comma-separated id list and may be
			// empty. A shorter line throws outside the try blocks.
			string[] lines = stringData.Split('\n'); // Spllits the data file into different lines.

			foreach(string line in lines) { // Goes through each line and makes an object.

				// The last WriteLine leaves a trailing newline, so the final split element is
				// always empty.
				if(!line.Equals(string.Empty)) { // If some lines are empty, it will do some stuff we don't want it to do. This is most evident in the Uninitialized Array Exception that pops up without this if statement.
					string[] splitData = line.Split('|');

					#region Load Object // Here we create objects based on the string data given in the file. The important thing to know here was that makes the GameObjects. Loads Sprites, Layers, ID's, Rotation, Positioning, Etc.

                    GameObject obj = dataHandler.loadDefaultObject(splitData[0]); // Get the default object for the level to set up with.
					LevelObject lvlObj = obj.GetComponent<LevelObject>(); // Get the script attached to it.
                    obj.GetComponent<Renderer>().material.shader = Resources.Load<Shader>("Shaders/Outline");
                    obj.transform.SetParent(LevelHeader.transform); // Attach that level header we wanted earlier.
                    obj.name = splitData[0]; // Name it.
                    obj.transform.position = StringToVector3(splitData[1]); // Move it to the right location.
                    lvlObj.exactPos = StringToVector3(splitData[1]);
                    obj.layer = int.Parse(splitData[2]);
                    obj.GetComponent<SpriteRenderer>().sprite = dataHandler.getSprite(splitData[3].Trim());
                    lvlObj.id = int.Parse(splitData[5]);
                    string[] childrenID = splitData[6].Split(',');
                    foreach(string id in childrenID) {
                        if(!id.Equals(string.Empty)) lvlObj.children.Add(int.Parse(id.Trim()));
                    }
					lvlObj.toggleType = splitData[7];
					lvlObj.activated = splitData[8];
					lvlObj.toggle = splitData[9];
					lvlObj.updateShader (int.Parse (splitData [10]), splitData [4]);

					// Only set when a LevelHandler is passed in. SceneController calls this
					// without one.
					if (levelHandler != null && obj.name == "Start")
						levelHandler.start = obj.transform.position; //The start of the level is based off of the start icon

					#endregion

				}
			}
		}

		// Runs after every new object is parented, so ids are gathered from the new level only.
		dataHandler.GetObjectIds(LevelHeader);
		return true;
	}
    
	// Returns a Vector3 based on a string.
	public static Vector3 StringToVector3(string sVector) {
		if (sVector.StartsWith ("(") && sVector.EndsWith (")")) {
			sVector = sVector.Substring(1, sVector.Length-2);
		}

		string[] sArray = sVector.Split(',');

		// Example: "(1.5, 2, 0)" loses its brackets and parses to (1.5, 2, 0). Invariant culture
		// keeps "1.5" from being read as 15 where ',' is the decimal mark.
		Vector3 result = new Vector3(float.Parse(sArray[0], CultureInfo.InvariantCulture), float.Parse(sArray[1], CultureInfo.InvariantCulture), float.Parse(sArray[2], CultureInfo.InvariantCulture)); // Levels are written in the invariant culture.
		return result;
	}

}
