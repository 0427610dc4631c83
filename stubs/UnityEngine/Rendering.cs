// A stand-in for Unity's engine, written for this game: sprites, materials and the camera. Nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Unlike Unity, where the texture rect comes from the sprite's texture, this stub keeps it in
    /// a plain field.
    /// </summary>
    public class Sprite : Object
    {
        public Rect textureRect;
    }

    public class Shader : Object
    {
    }

    public class Font : Object
    {
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public class Material
    {
        public Shader shader;
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();

        public Color color
        {
            get => colors.TryGetValue("_Color", out Color value) ? value : new Color(1, 1, 1, 1);
            set => SetColor("_Color", value);
        }

        public void SetColor(string name, Color value)
        {
            colors[name] = value;
        }

        public void SetFloat(string name, float value)
        {
            floats[name] = value;
        }

        public float GetFloat(string name)
        {
            return floats.TryGetValue(name, out float value) ? value : 0;
        }
    }

    public class Renderer : Component
    {
        private Material ownMaterial;

        public Material material
        {
            get => ownMaterial ??= new Material();
            set => ownMaterial = value;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => FindObjectOfType<Camera>();
        public Rect rect => new Rect(0, 0, 1, 1);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            // A fixed 800 by 600 screen is assumed, unlike Unity, which uses the real screen and
            // the camera's projection.
            return transform.position + new Vector3((position.x - 400) / 300 * orthographicSize, (position.y - 300) / 300 * orthographicSize, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / 800, position.y / 600, position.z);
        }
    }
}
