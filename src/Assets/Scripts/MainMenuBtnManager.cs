/*
 * Menu buttons pass a scene name, which is loaded asynchronously; the name "Quit" also closes the
 * application.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

public class MainMenuBtnManager : MonoBehaviour {

    public void LoadScene(string sceneName)
    {

        if (sceneName == "Quit")
        {
            Application.Quit();
        }
        SceneManager.LoadSceneAsync(sceneName);
    }
}
