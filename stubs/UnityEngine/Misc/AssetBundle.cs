// Stand-in for Unity's AssetBundle and AssetBundleManifest (engine stand-in): no bundles are built
// for this port, so loading one fails as Unity's does for a missing or unreadable file.
namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly string[] m_Scenes = new string[0];

        public static AssetBundle LoadFromFile(string path)
        {
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }

        public T LoadAsset<T>(string name) where T : Object => null;
        public string[] GetAllScenePaths() => (string[])m_Scenes.Clone();
        public void Unload(bool unloadAllLoadedObjects) { }
    }

    public class AssetBundleManifest : Object
    {
        public string[] GetAllDependencies(string assetBundleName) => new string[0];
    }
}
