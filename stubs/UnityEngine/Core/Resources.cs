// Stand-in for Unity's Resources: text files from src/Resources (copied beside the build) and the
// assets that the host registered.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] m_Bytes;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_Bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF');
        public byte[] bytes => m_Bytes;
        public override string ToString() => text;
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        internal Object m_Asset;
        public Object asset => m_Asset;
    }

    public static class Resources
    {
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        static string FileFor(string path)
        {
            string dir = Path.Combine(Root, Path.GetDirectoryName(path) ?? "");
            if (!Directory.Exists(dir)) return null;
            string name = Path.GetFileName(path);
            return Directory.GetFiles(dir).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type systemTypeInstance)
        {
            Object registered = EngineHost.Resource(path);
            if (registered != null) return systemTypeInstance.IsInstanceOfType(registered) ? registered : null;
            // Only registered assets or plain files loaded as TextAsset can come back from here.
            // Unity would load any asset type stored under a Resources folder.
            if (!systemTypeInstance.IsAssignableFrom(typeof(TextAsset))) return null;
            string file = FileFor(path);
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var found = EngineHost.ResourcesUnder(path).Where(systemTypeInstance.IsInstanceOfType).ToList();
            string dir = Path.Combine(Root, path);
            if (systemTypeInstance.IsAssignableFrom(typeof(TextAsset)) && Directory.Exists(dir))
                found.AddRange(Directory.GetFiles(dir).OrderBy(f => f).Select(f => new TextAsset(File.ReadAllBytes(f)) { name = Path.GetFileNameWithoutExtension(f) }));
            return found.ToArray();
        }
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The load finishes and the request is complete before it is returned. In Unity,
            // isDone is still false at first and the asset arrives on a later frame.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.Complete();
            return r;
        }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfTypeAll<T>();
        public static Object[] FindObjectsOfTypeAll(Type type) => EngineHost.FindObjects(type, true).ToArray();
        /// <summary>
        /// Completes at once without freeing anything, unlike Unity, which unloads unreferenced
        /// assets in the background.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        /// <summary>
        /// Has an empty body here. Unity frees the asset's memory, and the asset is reloaded the
        /// next time it is used.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }
}
