// A stand-in for Unity's engine, written for this game: the UI elements and their events. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private event UnityAction calls;

        public void AddListener(UnityAction call) => calls += call;
        public void Invoke() => calls?.Invoke();
    }

    public class UnityEvent<T0>
    {
        private event UnityAction<T0> calls;

        public void AddListener(UnityAction<T0> call) => calls += call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}

namespace UnityEngine.UI
{
    // As in Unity, setting a UI element's value to a new one invokes its onValueChanged.
    internal static class Change
    {
        internal static void Set<T>(ref T field, T value, UnityEvent<T> changed)
        {
            if (!EqualityComparer<T>.Default.Equals(field, value))
            {
                field = value;
                changed.Invoke(value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class Dropdown : MonoBehaviour
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text)
            {
                this.text = text;
            }
        }

        public List<OptionData> options = new List<OptionData>();
        public UnityEvent<int> onValueChanged = new UnityEvent<int>();
        private int chosen;

        public int value
        {
            get => chosen;
            // The value is not clamped to the options, whereas Unity keeps it between 0 and the
            // last option's index.
            set => Change.Set(ref chosen, value, onValueChanged);
        }

        public void Show()
        {
            // Makes only an empty list object, where Unity's list also holds an item for each
            // option.
            GameObject list = new GameObject();
            list.name = "Dropdown List";
            list.transform.SetParent(transform);
        }

        public void Hide()
        {
            Destroy(transform.Find("Dropdown List")?.gameObject);
        }
    }

    public class InputField : MonoBehaviour
    {
        public UnityEvent<string> onValueChanged = new UnityEvent<string>();
        private string content = string.Empty;

        public string text
        {
            get => content;
            set => Change.Set(ref content, value, onValueChanged);
        }
    }

    public class Toggle : MonoBehaviour
    {
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();
        private bool on;

        public bool isOn
        {
            get => on;
            set => Change.Set(ref on, value, onValueChanged);
        }
    }

    public class Text : MonoBehaviour
    {
        public string text;
        public Font font;
        public int fontSize;
    }
}
