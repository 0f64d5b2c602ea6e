// Stand-in for Unity's Material, MaterialPropertyBlock and Shader (engine stand-in): properties are kept by id.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps properties in dictionaries keyed by ids, which are numbered from 1 in the order they
    /// are first requested.
    /// </summary>
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public bool isSupported => SystemInfo.graphicsDeviceType != Rendering.GraphicsDeviceType.Null;

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }

        public static Shader Find(string name)
        {
            // Unity returns null for an unknown name, while this always returns a shader, made on
            // the first request.
            if (!s_Found.TryGetValue(name, out Shader s) || s == null) s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class MaterialPropertyBlock
    {
        internal Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
    }

    public class Material : Object
    {
        public Shader shader;
        public int renderQueue = 2000;
        Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_Values = new Dictionary<int, object>(source.m_Values);
        }

        public Color color { get => GetColor(Shader.PropertyToID("_Color")); set => SetColor("_Color", value); }

        T Get<T>(int id) => m_Values.TryGetValue(id, out object v) && v is T t ? t : default;

        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(string name, Color value) => m_Values[Shader.PropertyToID(name)] = value;
        public Color GetColor(int nameID) => Get<Color>(nameID);
        /// <summary>
        /// This is true only once a value has been set here, while Unity reports any property the
        /// shader declares.
        /// </summary>
        public bool HasProperty(int nameID) => m_Values.ContainsKey(nameID);
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
    }
}
