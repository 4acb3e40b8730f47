// Stand-in for UnityEngine's Sprite, Shader, Material, Font, FontStyle, TextAnchor and Resources.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;
        private float m_PixelsPerUnit;

        private Sprite()
        {
        }

        public Texture2D texture
        {
            get { return m_Texture; }
        }

        public Rect rect
        {
            get { return m_Rect; }
        }

        public float pixelsPerUnit
        {
            get { return m_PixelsPerUnit; }
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return Create(texture, rect, pivot, 100f);
        }

        // The pivot argument is normalized (0..1 of the rect), as in Unity.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (!Object.IsAlive(texture))
            {
                Debug.LogError("Sprite.Create: the texture is null.");
                return null;
            }
            if (rect.x < 0f || rect.y < 0f || rect.width <= 0f || rect.height <= 0f
                || rect.x + rect.width > texture.width || rect.y + rect.height > texture.height)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height
                    + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            Sprite sprite = new Sprite();
            sprite.m_Texture = texture;
            sprite.m_Rect = rect;
            sprite.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            sprite.m_PixelsPerUnit = pixelsPerUnit;
            return sprite;
        }
    }

    // Shader.Find never fails here: every name gives a shader of that name, the same object for the same name.
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        private Shader()
        {
        }

        public static Shader Find(string name)
        {
            string key = name ?? string.Empty;
            lock (s_Shaders)
            {
                Shader shader;
                if (!s_Shaders.TryGetValue(key, out shader) || !Object.IsAlive(shader))
                {
                    shader = new Shader();
                    shader.name = key;
                    s_Shaders[key] = shader;
                }
                return shader;
            }
        }
    }

    // Properties live in dictionaries; as in Unity, ints are kept as floats.
    public class Material : Object
    {
        private const string MainTexture = "_MainTex";

        private Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> m_TextureOffsets = new Dictionary<string, Vector2>();
        private Dictionary<string, float> m_Floats = new Dictionary<string, float>();
        private Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = string.Empty;
        }

        public Material(Material source)
        {
            if ((object)source == null)
            {
                throw new ArgumentNullException(nameof(source));
            }
            shader = source.shader;
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale(MainTexture); }
            set { SetTextureScale(MainTexture, value); }
        }

        public Texture GetTexture(string name)
        {
            Texture texture;
            return name != null && m_Textures.TryGetValue(name, out texture) ? texture : null;
        }

        public void SetTexture(string name, Texture value)
        {
            m_Textures[name] = value;
        }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 scale;
            return name != null && m_TextureScales.TryGetValue(name, out scale) ? scale : new Vector2(1f, 1f);
        }

        public void SetTextureScale(string name, Vector2 value)
        {
            m_TextureScales[name] = value;
        }

        public float GetFloat(string name)
        {
            float value;
            return name != null && m_Floats.TryGetValue(name, out value) ? value : 0f;
        }

        public void SetFloat(string name, float value)
        {
            m_Floats[name] = value;
        }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if ((object)mat == null)
            {
                throw new ArgumentNullException(nameof(mat));
            }
            m_Textures = new Dictionary<string, Texture>(mat.m_Textures);
            m_TextureScales = new Dictionary<string, Vector2>(mat.m_TextureScales);
            m_TextureOffsets = new Dictionary<string, Vector2>(mat.m_TextureOffsets);
            m_Floats = new Dictionary<string, float>(mat.m_Floats);
            m_Colors = new Dictionary<string, Color>(mat.m_Colors);
        }

        internal override void OnCloned()
        {
            base.OnCloned();
            CopyPropertiesFromMaterial(this);
        }
    }

    public class Font : Object
    {
        public Font()
        {
        }
    }

    // No asset database here: Load finds nothing.
    public static class Resources
    {
        public static AsyncOperation UnloadUnusedAssets()
        {
            // Nothing is unloaded in this stub; Unity frees loaded assets that nothing references.
            return new AsyncOperation();
        }
    }
}
