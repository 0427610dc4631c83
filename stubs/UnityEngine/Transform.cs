// A stand-in for Unity's engine, written for this game: positions and the hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = new Vector3(1, 1, 1);
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Transform parent => parentTransform;

        public Vector3 position
        {
            // Adds only the parents' positions and ignores their scale, which Unity applies.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public void SetParent(Transform newParent)
        {
            Vector3 world = position;
            parent?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            position = world;
        }

        public Transform Find(string name)
        {
            return children.Find(child => child.name == name);
        }

        public void DetachChildren()
        {
            foreach (Transform child in this)
            {
                child.SetParent(null);
            }
        }

        public IEnumerator GetEnumerator()
        {
            return children.ToArray().GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
