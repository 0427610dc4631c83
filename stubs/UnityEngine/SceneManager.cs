// A stand-in for Unity's engine, written for this game: scenes, and the frames that run their scripts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string active, requested;
        internal static bool running;

        public static void AddScene(string name, Action build)
        {
            builders[name] = build;
        }

        public static Scene GetActiveScene()
        {
            return new Scene { name = active };
        }

        /// <summary>
        /// Returns nothing and loads only after the running frame ends, whereas Unity returns an
        /// AsyncOperation.
        /// </summary>
        public static void LoadSceneAsync(string sceneName)
        {
            if (builders.ContainsKey(sceneName))
            {
                requested = sceneName;
            }
            else
            {
                Debug.Log($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
            }
        }

        /// <summary>
        /// Builds the scene at once, and a name that was not added throws, whereas Unity loads in
        /// the next frame and logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            GameObject.scene.Clear();
            GameObject.destroyed.Clear();
            active = sceneName;
            GameObject.building = true;
            builders[sceneName]();
            GameObject.building = false;
            GameObject.scene.Where(each => each.transform.parent == null).ToList().ForEach(GameObject.Wake);
            StartScripts();
        }

        public static void RunFrame()
        {
            running = true;
            StartScripts();
            List<MonoBehaviour> started = Scripts().Where(each => each.started).ToList();
            // FixedUpdate runs exactly once a frame and LateUpdate never, whereas Unity may run
            // FixedUpdate zero or more times a frame and calls LateUpdate.
            foreach (string message in new[] { "FixedUpdate", "Update" })
            {
                foreach (MonoBehaviour script in started.Where(each => each.gameObject.activeInHierarchy))
                {
                    script.Call(message);
                }
            }
            DestroyMarked();
            Input.EndFrame();
            running = false;
            if (requested != null)
            {
                string next = requested;
                requested = null;
                LoadScene(next);
            }
        }

        private static void StartScripts()
        {
            foreach (MonoBehaviour script in Scripts().Where(each => !each.started))
            {
                if (script.gameObject.activeInHierarchy)
                {
                    script.started = true;
                    script.Call("Start");
                }
            }
        }

        // What Destroy marks goes at the end of the frame, or at once when no frame is running.
        internal static void DestroyMarked()
        {
            foreach (GameObject gone in GameObject.destroyed)
            {
                gone.transform.SetParent(null);
                Remove(gone);
            }
            GameObject.destroyed.Clear();
        }

        private static void Remove(GameObject gone)
        {
            GameObject.scene.Remove(gone);
            foreach (Transform child in gone.transform)
            {
                Remove(child.gameObject);
            }
        }

        private static List<MonoBehaviour> Scripts()
        {
            return GameObject.scene.SelectMany(each => each.components.OfType<MonoBehaviour>()).ToList();
        }
    }
}
