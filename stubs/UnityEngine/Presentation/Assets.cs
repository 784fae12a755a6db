// Stand-in for the Unity engine's art assets: sprites, textures, materials, shaders, audio clips and
// fonts are blank placeholders that carry a name and the values the game sets; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D()
        {
        }

        internal bool LoadImage(byte[] data)
        {
            // Returns true for any non-null bytes and leaves width and height unchanged; Unity
            // decodes the image and resizes the texture to it.
            return data != null;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture == null ? "" : texture.name };
        }
    }

    public class Shader : Object
    {
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();

        public Material()
        {
        }

        internal Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            name = source.name;
            foreach (KeyValuePair<string, Vector4> pair in source.vectors)
                vectors[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }
        private Color color { get; set; } = Color.white;

        public Vector4 GetVector(string propertyName)
        {
            Vector4 value;
            return vectors.TryGetValue(propertyName, out value) ? value : Vector4.zero;
        }

        public void SetVector(string propertyName, Vector4 value)
        {
            vectors[propertyName] = value;
        }
    }

    public class AudioClip : Object
    {
    }

    public class Font : Object
    {
    }
}
