// A stand-in for Unity's engine, written for this game: objects, components and scripts' messages.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        /// <summary>
        /// Only GameObjects are marked, so destroying a component does nothing here, where Unity
        /// removes it. Outside a running frame the object also goes at once, where Unity always
        /// waits for the frame's end.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject gameObject)
            {
                GameObject.destroyed.Add(gameObject);
            }
            if (!SceneManagement.SceneManager.running)
            {
                SceneManagement.SceneManager.DestroyMarked();
            }
        }

        /// <summary>
        /// Copies only the root, without its children, and only public fields, so references still
        /// point at the source's objects. Unity also copies children and serialized private fields,
        /// and it points references inside the copy at the copy.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            GameObject source = original as GameObject;
            GameObject copy = new GameObject();
            copy.name = source.name + "(Clone)";
            copy.layer = source.layer;
            copy.active = source.active;
            copy.transform.position = source.transform.position;
            copy.transform.localScale = source.transform.localScale;
            foreach (Component component in source.components.Skip(1))
            {
                Component made = (Component)Activator.CreateInstance(component.GetType());
                foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    field.SetValue(made, field.GetValue(component));
                }
                made.gameObject = copy;
                copy.components.Add(made);
            }
            GameObject.Wake(copy);
            return copy as T;
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return GameObject.scene.Where(each => each.activeInHierarchy)
                .SelectMany(each => each.components.Cast<Object>().Prepend(each)).OfType<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public override string name
        {
            get => gameObject.name;
            set => gameObject.name = value;
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;

        internal void Call(string message)
        {
            MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            try
            {
                method?.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.Log(e.InnerException);
            }
        }
    }

    public sealed class GameObject : Object
    {
        internal static List<GameObject> scene = new List<GameObject>(), destroyed = new List<GameObject>();
        internal static bool building;
        internal List<Component> components = new List<Component>();
        internal bool active = true;
        public int layer;

        public GameObject()
        {
            name = "New Game Object";
            components.Add(new Transform { gameObject = this });
            scene.Add(this);
        }

        public Transform transform => (Transform)components[0];
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            if (component is UI.Text && !(transform is RectTransform))
            {
                RectTransform rect = new RectTransform { gameObject = this, localPosition = transform.localPosition, localScale = transform.localScale };
                rect.parentTransform = transform.parent;
                rect.parent?.children.Insert(rect.parent.children.IndexOf(transform), rect);
                rect.parent?.children.Remove(transform);
                rect.children = transform.children;
                rect.children.ForEach(child => child.parentTransform = rect);
                components[0] = rect;
            }
            components.Add(component);
            Wake(this);
            return component;
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public void SetActive(bool value)
        {
            active = value;
            Wake(this);
        }

        public static GameObject Find(string name)
        {
            return FindObjectsOfType<GameObject>().FirstOrDefault(each => each.name == name);
        }

        internal static void Wake(GameObject gameObject)
        {
            if (building || !gameObject.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour script in gameObject.components.OfType<MonoBehaviour>().Where(each => !each.awoken).ToList())
            {
                script.awoken = true;
                script.Call("Awake");
            }
            foreach (Transform child in gameObject.transform)
            {
                Wake(child.gameObject);
            }
        }
    }
}
