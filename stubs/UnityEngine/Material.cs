// Stand-in for Unity's Material and Shader (UnityEngine), written for this game's build; not
// Unity's code. A material keeps its shader and the property values set on it (colours, floats,
// textures with offset and scale); nothing is drawn. Properties never set answer the defaults the
// game's shaders give them.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

        private Shader(string name)
        {
            this.name = name;
        }

        /// <summary>The shader of that name; the same object for the same name.</summary>
        public static Shader Find(string name)
        {
            if (name == null)
            {
                return null;
            }
            Shader shader;
            if (!found.TryGetValue(name, out shader) || shader == null)
            {
                shader = new Shader(name);
                found[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private Shader material_shader;
        private Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private Dictionary<string, float> floats = new Dictionary<string, float>();
        private Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        private Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            material_shader = shader;
            name = "";
        }

        /// <summary>A copy of the source: its shader, name and every property value.</summary>
        public Material(Material source)
        {
            name = source.name;
            material_shader = source.material_shader;
            CopyPropertiesFromMaterial(source);
        }

        /// <summary>The material a new renderer starts with.</summary>
        internal static Material CreateDefault()
        {
            Material m = new Material(Shader.Find("Diffuse"));
            m.name = "Default-Diffuse";
            return m;
        }

        public Shader shader
        {
            get { return material_shader; }
            set { material_shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public void SetColor(string propertyName, Color color)
        {
            colors[propertyName] = color;
        }

        /// <summary>The colour set, else the shader default (_Color white, _TintColor half grey, others clear).</summary>
        public Color GetColor(string propertyName)
        {
            Color c;
            if (colors.TryGetValue(propertyName, out c))
            {
                return c;
            }
            switch (propertyName)
            {
                case "_Color":
                    return new Color(1f, 1f, 1f, 1f);
                case "_TintColor":
                    return new Color(0.5f, 0.5f, 0.5f, 0.5f);
                case "_SpecColor":
                    return new Color(0.5f, 0.5f, 0.5f, 1f);
                default:
                    return new Color(0f, 0f, 0f, 0f);
            }
        }

        public void SetFloat(string propertyName, float value)
        {
            floats[propertyName] = value;
        }

        public void SetTexture(string propertyName, Texture texture)
        {
            textures[propertyName] = texture;
        }

        public Texture GetTexture(string propertyName)
        {
            Texture t;
            return textures.TryGetValue(propertyName, out t) ? t : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset)
        {
            offsets[propertyName] = offset;
        }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return offsets.TryGetValue(propertyName, out v) ? v : new Vector2(0f, 0f);
        }

        public void SetTextureScale(string propertyName, Vector2 scale)
        {
            scales[propertyName] = scale;
        }

        /// <summary>True for a property set on the material, and for _Color and _MainTex, which every shader of the game has.</summary>
        public bool HasProperty(string propertyName)
        {
            return propertyName == "_Color" || propertyName == "_MainTex"
                || colors.ContainsKey(propertyName) || floats.ContainsKey(propertyName)
                || textures.ContainsKey(propertyName) || offsets.ContainsKey(propertyName)
                || scales.ContainsKey(propertyName);
        }

        /// <summary>Takes every property value of the other material; the shader stays this one's.</summary>
        public void CopyPropertiesFromMaterial(Material mat)
        {
            colors = new Dictionary<string, Color>(mat.colors);
            floats = new Dictionary<string, float>(mat.floats);
            textures = new Dictionary<string, Texture>(mat.textures);
            offsets = new Dictionary<string, Vector2>(mat.offsets);
            scales = new Dictionary<string, Vector2>(mat.scales);
        }

        internal override void AfterClone(Object original)
        {
            CopyPropertiesFromMaterial((Material)original);
        }
    }
}
