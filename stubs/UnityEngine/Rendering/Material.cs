// Stand-in for Unity's Material, MaterialPropertyBlock and Shader (engine stand-in): properties are kept by id.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
        static readonly Dictionary<string, Shader> s_Found = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
            return id;
        }

        public static Shader Find(string name)
        {
            if (!s_Found.TryGetValue(name, out Shader s) || s == null) s_Found[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, object> m_Values = new Dictionary<int, object>();

        public bool isEmpty => m_Values.Count == 0;
        public void Clear() => m_Values.Clear();
        internal MaterialPropertyBlock Copy() { var b = new MaterialPropertyBlock(); b.CopyFrom(this); return b; }
        internal void CopyFrom(MaterialPropertyBlock b) { foreach (var kv in b.m_Values) m_Values[kv.Key] = kv.Value; }
        T Get<T>(int id) => m_Values.TryGetValue(id, out object v) && v is T t ? t : default;

        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => Get<float>(nameID);
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
    }

    public class Material : Object
    {
        public Shader shader;
        Dictionary<int, object> m_Values = new Dictionary<int, object>();
        HashSet<string> m_Keywords = new HashSet<string>();
        int m_Queue = -1;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            foreach (var kv in source.m_Values) m_Values[kv.Key] = kv.Value;
            m_Keywords.UnionWith(source.m_Keywords);
            m_Queue = source.m_Queue;
        }

        public int renderQueue { get => m_Queue < 0 ? 2000 : m_Queue; set => m_Queue = value; }
        public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        T Get<T>(int id) => m_Values.TryGetValue(id, out object v) && v is T t ? t : default;

        public bool HasProperty(int nameID) => m_Values.ContainsKey(nameID);
        public bool HasProperty(string name) => HasProperty(Shader.PropertyToID(name));
        public void EnableKeyword(string keyword) => m_Keywords.Add(keyword);
        public void DisableKeyword(string keyword) => m_Keywords.Remove(keyword);
        public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);

        public void SetFloat(int nameID, float value) => m_Values[nameID] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public float GetFloat(int nameID) => m_Values.TryGetValue(nameID, out object v) && v is int i ? i : Get<float>(nameID);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public void SetInt(int nameID, int value) => m_Values[nameID] = (float)value;
        public void SetInt(string name, int value) => SetInt(Shader.PropertyToID(name), value);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public void SetVector(string name, Vector4 value) => SetVector(Shader.PropertyToID(name), value);
        public Vector4 GetVector(int nameID) => Get<Vector4>(nameID);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public void SetTexture(int nameID, Texture value) => m_Values[nameID] = value;
        public void SetTexture(string name, Texture value) => SetTexture(Shader.PropertyToID(name), value);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
    }
}
