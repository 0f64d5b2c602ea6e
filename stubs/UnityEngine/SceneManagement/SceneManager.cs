// Stand-in for Unity's SceneManager over the scenes that the host registered, each built by code.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        internal SceneManager.Loaded Data { get { int h = m_Handle; return SceneManager.s_Loaded.FirstOrDefault(l => l.Handle == h); } }
        public int handle => m_Handle;
        public string name => m_Handle == SceneManager.DontDestroyOnLoadHandle ? "DontDestroyOnLoad" : Data?.Name;
        public string path => Data == null ? null : "Assets/Scenes/" + Data.Name + ".unity";
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data != null;
        public bool IsValid() => m_Handle != 0;
        public int rootCount => GetRootGameObjects().Length;
        public GameObject[] GetRootGameObjects() => EngineHost.RootsOfScene(m_Handle).ToArray();
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
    }

    public static class SceneManager
    {
        internal class Loaded { public int Handle, BuildIndex; public string Name; }
        internal const int DontDestroyOnLoadHandle = -1;
        static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        internal static readonly List<Loaded> s_Loaded = new List<Loaded>();
        static readonly List<(int index, LoadSceneMode mode, AsyncOperation op)> s_Pending = new List<(int, LoadSceneMode, AsyncOperation)>();
        static int s_NextHandle = 1, s_Active, s_Building;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        internal static void Register(string name, Action build) => s_Registered.Add((name, build));
        internal static int SceneForNewObjects => s_Building != 0 ? s_Building : s_Active;

        public static int sceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings => s_Registered.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(s_Loaded[index].Handle);
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(l => l.Name == name)?.Handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.FirstOrDefault(l => l.BuildIndex == buildIndex)?.Handle ?? 0);
        public static Scene GetSceneByPath(string path) => GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(path));

        static int IndexOf(string name)
        {
            int i = s_Registered.FindIndex(r => r.name == name || r.name == System.IO.Path.GetFileNameWithoutExtension(name));
            // Throws here; Unity logs this message as an error and loads nothing.
            if (i < 0) throw new ArgumentException("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => s_Pending.Add((sceneBuildIndex, mode, null));
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(IndexOf(sceneName), LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => LoadSceneAsync(IndexOf(sceneName), mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            s_Pending.Add((sceneBuildIndex, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        /// <summary>
        /// Unloads at once and returns an already completed operation, even when the scene is not
        /// loaded or is the last one. Unity unloads over later frames and refuses to unload the
        /// last loaded scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            Unload(scene);
            op.Complete();
            return op;
        }
        /// <summary>
        /// Always true here, even when no such scene was loaded; Unity returns false when nothing
        /// was unloaded.
        /// </summary>
        public static bool UnloadScene(int sceneBuildIndex) { Unload(GetSceneByBuildIndex(sceneBuildIndex)); return true; }
        public static bool UnloadScene(string sceneName) { Unload(GetSceneByName(sceneName)); return true; }

        static void Unload(Scene scene)
        {
            Loaded l = scene.Data;
            if (l == null) return;
            EngineHost.DestroyScene(h => h == l.Handle);
            s_Loaded.Remove(l);
            if (s_Active == l.Handle) s_Active = s_Loaded.Count > 0 ? s_Loaded[0].Handle : 0;
            sceneUnloaded?.Invoke(scene);
        }

        // Async loads that were asked for finish at this point of the frame after the one that asked.
        internal static void ProcessPending()
        {
            foreach (var p in s_Pending.Where(p => p.op != null && p.op.allowSceneActivation).ToList())
            {
                s_Pending.Remove(p);
                LoadNow(p.index, p.mode);
                p.op.Complete();
            }
            foreach (var p in s_Pending.Where(p => p.op != null && !p.op.allowSceneActivation)) p.op.m_Progress = 0.9f;
        }

        // LoadScene takes effect at the end of the frame.
        internal static void ProcessLoadScene()
        {
            foreach (var p in s_Pending.Where(p => p.op == null).ToList())
            {
                s_Pending.Remove(p);
                LoadNow(p.index, p.mode);
            }
        }

        internal static void LoadNow(int index, LoadSceneMode mode)
        {
            // Throws here when the queued load runs, not when LoadScene is called; Unity reports a
            // bad index with a logged error.
            if (index < 0 || index >= s_Registered.Count) throw new ArgumentException("Scene with build index " + index + " couldn't be loaded because it has not been added to the build settings.");
            if (mode == LoadSceneMode.Single)
            {
                foreach (Loaded old in s_Loaded.ToList()) Unload(new Scene(old.Handle));
                EngineHost.LevelLoadTime = Time.time;
            }
            var l = new Loaded { Handle = s_NextHandle++, BuildIndex = index, Name = s_Registered[index].name };
            s_Loaded.Add(l);
            if (mode == LoadSceneMode.Single || s_Active == 0) s_Active = l.Handle;
            int outer = s_Building;
            s_Building = l.Handle;
            EngineHost.BeginDefer();
            try { s_Registered[index].build(); }
            finally { s_Building = outer; }
            EngineHost.EndDefer();
            sceneLoaded?.Invoke(new Scene(l.Handle), mode);
        }
    }
}
