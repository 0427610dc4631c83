using UnityEngine;

public class SceneController : MonoBehaviour {

    public GameObject LevelHeader;
    private LoadLevel levelLoader = new LoadLevel();

    // Use this for initialization
    void Start() {

        // This must be set before loading, because loadLevel clears LevelHeader's children first.
        levelLoader.LevelHeader = LevelHeader;
        levelLoader.loadLevel("1");
    }

    // Update is called once per frame
    void Update() {
        // o is key code for save, i is key code for load
        if (Input.GetKeyDown("o"))
            levelLoader.saveLevel("1");
        else if (Input.GetKeyDown("i"))
            levelLoader.loadLevel("1");
    }
}
