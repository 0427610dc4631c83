/*
 * Runs play mode. On start it fills a dropdown with the available level names and shows level
 * selection, then loads the chosen level through LoadLevel and steps between levels by treating
 * level names as integers. Clone objects held by the player's Movement are destroyed before a new
 * or restarted level. goToLevelSelect parks the camera on this object and disables the player
 * until a level is picked.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelHandler : MonoBehaviour
{
    public GameObject player;
    public GameObject LevelHeader;
    public Vector3 start;
    /// <summary>
    /// Current level name; numeric names let nextLevel step forward.
    /// </summary>
    public string level = "0";
    public GameObject EscMenu;
    
    private LoadLevel levelLoader = new LoadLevel();

    public GameObject LevelSelect;

    private void Start()
    {
        levelLoader.LevelHeader = LevelHeader;
        fixLevelSelectOptions();
        goToLevelSelect();
    }

    // Update is called once per frame
    private void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            EscMenu.SetActive(!EscMenu.activeSelf);
        }
    }

    public void restart()
    {
        nextLevel(false);
    }

    public void nextLevel(bool next = true)
    {
        if(next) { try {
                // A non-numeric name throws here, which opens level selection and leaves level
                // unchanged while the method carries on.
                int nextLevel = int.Parse(level);
                nextLevel++;
                level = nextLevel.ToString();
            } catch {
                goToLevelSelect();
            }
            // Clones are cleared only when advancing; restart passes false, so BtnHandler clears
            // them itself before calling it.
            foreach (GameObject each in player.GetComponent<Movement>().clones)
            {
                Destroy(each);
            }
            player.GetComponent<Movement>().clones.Clear();
        }
        if (!levelLoader.loadLevel(level, this))
        {
            goToLevelSelect(); // No such level, as after the last one.
            return;
        }
        player.GetComponent<Movement>().reset(start);
    }

    public void BtnHandler(Button button)
    {
        string buttonName = button.name;
        if(buttonName == "Restart")
        {
            foreach (GameObject each in player.GetComponent<Movement>().clones)
            {
                Destroy(each);
            }
            player.GetComponent<Movement>().clones.Clear();
            restart();
            EscMenu.SetActive(false);
        }
        else if(buttonName == "Menu")
        {
            SceneManager.LoadSceneAsync("Main");
        }
        else if(buttonName == "Close")
        {
            EscMenu.SetActive(false);
        }
        else if (buttonName == "Level Select")
        {
            goToLevelSelect();
        }
    }

    public void LevelSelectHandler(Dropdown dropdown)
    {
        // Option 0 does nothing, so setting the value back to 0 at the end doesn't trigger another
        // load.
        if (dropdown.value == 0) return;
        level = dropdown.options[dropdown.value].text;
        // Removes the open "Dropdown List" child the dropdown created to show its options.
        Destroy(dropdown.transform.Find("Dropdown List").gameObject);
        LevelSelect.SetActive(false);
        nextLevel(false);
        
        player.SetActive(true);
        Camera.main.transform.SetParent(player.transform);
        // The camera follows the player as a child, 11 units back on z.
        Camera.main.transform.localPosition = new Vector3(0, 0, -11);
        LevelSelect.GetComponent<Dropdown>().value = 0;
    }

    private void fixLevelSelectOptions()
    {
        TextAsset[] textAssets = Resources.LoadAll<TextAsset>("Levels");
        string[] fileDestinations = new string[0];
        // Files in the project's Resources/Levels folder on disk are read as well, when it exists,
        // alongside assets built into Resources.
        if (Directory.Exists(Application.dataPath + "/Resources/Levels"))
        {
            fileDestinations = Directory.GetFiles(Application.dataPath + "/Resources/Levels");
        }

        HashSet<string> stringNames = new HashSet<string>();

        foreach (TextAsset x in textAssets)
        {
            stringNames.Add(x.name);
        }

        foreach(string file in fileDestinations)
        {
            string[] f = file.Split('/', '\\');
            string fName = f[f.Length - 1];
            // Dropping the last four characters strips an extension such as ".txt"; the HashSet
            // drops names found both ways.
            stringNames.Add(fName.Remove(fName.Length - 4, 4));
        }

        foreach (string x in stringNames)
        {
            // Options are appended, so whatever option 0 the dropdown already has stays first.
            LevelSelect.GetComponent<Dropdown>().options.Add(new Dropdown.OptionData(x));
        }
    }

    private void goToLevelSelect()
    {
        LevelSelect.SetActive(true);
        EscMenu.SetActive(false);
        // The camera is reparented here so it stays active when the player is disabled.
        Camera.main.transform.SetParent(transform);
        player.SetActive(false);
    }
}
