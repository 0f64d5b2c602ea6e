// The host's part of the engine stand-in: scene registration, the frame loop and object bookkeeping.
// Only the start and the tests call its public members; the game's code never does.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// Keeps every object, script and collider in static lists and drives them through Frame.
        /// Time advances by a fixed step and pending Starts run. Fixed steps then catch up from an
        /// accumulator, running physics and fixed-phase coroutines. Next come Update, invokes,
        /// update coroutines, animation, LateUpdate, OnPreRender and end-of-frame coroutines.
        /// Destroy only queues an object, and the queue and any due timed destroys are emptied at
        /// the frame's end. While a deferral is open, new or newly active behaviours wait in a list
        /// and get Awake and OnEnable when the outermost EndDefer runs.
        /// </summary>
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        // Every collider made, kept so the physics queries don't search all objects.
        internal static readonly List<Collider> s_Colliders = new List<Collider>();
        static readonly List<Object> s_DestroyQueue = new List<Object>();
        static readonly List<(Object obj, float time)> s_DelayedDestroys = new List<(Object, float)>();
        static readonly Dictionary<string, Object> s_Resources = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        static List<Behaviour> s_Deferred;
        static float s_FixedAccumulator;
        static int s_DeferDepth;

        // The frame's length in seconds of unscaled time; the loop runs at a fixed rate.
        public static float FrameTime { get; set; } = 1f / 60f;
        public static float LevelLoadTime { get; internal set; }
        public static string PersistentDataPath { get; set; }
        // Raised at the start of each frame, before any script runs: the input device stand-in sets its values here.
        public static event Action BeforeFrame;
        // Raised after the frame's physics steps, before its Update: the UI's pointer events come here.
        public static event Action BeforeUpdate;

        public static void RegisterScene(string name, Action build) => SceneManager.Register(name, build);
        public static void Boot() => SceneManager.LoadNow(0, LoadSceneMode.Single);

        public static void MakeAsset(GameObject prefab)
        {
            var before = ActiveStates(prefab);
            foreach (GameObject g in prefab.SelfAndDescendants()) g.m_IsAsset = true;
            ApplyActivation(prefab, before);
        }
        public static void RegisterResource(string path, Object asset) => s_Resources[path] = asset;
        internal static Object Resource(string path) => s_Resources.TryGetValue(path, out Object o) && o ? o : null;
        internal static IEnumerable<Object> ResourcesUnder(string path) => s_Resources.Where(p => p.Key.StartsWith(path, StringComparison.OrdinalIgnoreCase) && p.Value).Select(p => p.Value);
        public static void SetLayerName(int layer, string name) => LayerMask.LayerNames[layer] = name;

        public static void RunFrames(int frames) { for (int i = 0; i < frames; i++) Frame(); }
        // The loop ends once the application quits.
        public static void RunSeconds(float seconds) { for (float t = 0f; t < seconds && !Application.isQuitting; t += FrameTime) Frame(); }

        static partial void StepPhysics();

        public static void Frame()
        {
            BeforeFrame?.Invoke();
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.unscaledTime += FrameTime;
            Time.realtimeSinceStartup += FrameTime;
            float dt = Mathf.Min(FrameTime * Time.timeScale, Time.maximumDeltaTime);
            Time.deltaTime = dt;
            float frameTime = Time.time + dt;
            RunStarts();

            s_FixedAccumulator += dt;
            while (Time.timeScale > 0f && s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedTimeStep = true;
                Time.fixedTime += Time.fixedDeltaTime;
                Time.fixedUnscaledTime += Time.fixedDeltaTime;
                Time.time = Time.fixedTime; Time.deltaTime = Time.fixedDeltaTime;
                CallAll("FixedUpdate");
                StepPhysics();
                RunCoroutines(WaitPhase.Fixed);
                Time.inFixedTimeStep = false;
            }
            Time.time = frameTime; Time.deltaTime = dt;

            BeforeUpdate?.Invoke();
            RunStarts();
            CallAll("Update");
            foreach (MonoBehaviour b in s_Behaviours.ToArray()) if (!b.m_Destroyed && b.m_Invokes.Count > 0) b.RunInvokes();
            RunCoroutines(WaitPhase.Update);
            Animation.Evaluate();
            SceneManager.ProcessPending();
            CallAll("LateUpdate");
            // Each enabled camera's scripts hear OnPreRender before it would draw.
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (Messages.Has(b, "OnPreRender") && b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled && b.GetComponent<Camera>() is Camera c && c.isActiveAndEnabled)
                    Messages.Send(b, "OnPreRender", null);
            RunCoroutines(WaitPhase.EndOfFrame);
            foreach (var d in s_DelayedDestroys.Where(d => d.time <= Time.time).ToList())
            {
                s_DelayedDestroys.Remove(d);
                Object.Destroy(d.obj);
            }
            // Queued destroys finish here, after end-of-frame coroutines, whereas Unity finishes
            // them after the current Update loop and before rendering.
            FlushDestroys();
            SceneManager.ProcessLoadScene();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Started && b.m_OnEnableCalled && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy && !DestroyPending(b))
                {
                    b.m_Started = true;
                    Messages.Send(b, "Start", null);
                }
        }

        // A script whose object was given to Destroy before its first frame is never started.
        static bool DestroyPending(MonoBehaviour b)
        {
            if (b.m_DestroyQueued) return true;
            for (Transform t = b.transform; t != null; t = t.parent) if (t.gameObject.m_DestroyQueued) return true;
            return false;
        }

        static void CallAll(string message)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (b.m_Started && !b.m_Destroyed && b.enabled && b.gameObject.activeInHierarchy)
                    Messages.Send(b, message, null);
        }

        static void RunCoroutines(WaitPhase phase)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
            {
                if (b.m_Destroyed || b.m_Coroutines.Count == 0) continue;
                foreach (Coroutine c in b.m_Coroutines.ToArray())
                    if (c.IsReady(phase)) c.Step();
            }
        }

        // Calls the script messages of the whole game on quit, focus and pause.
        public static void SendToAll(string message, object arg = null)
        {
            foreach (MonoBehaviour b in s_Behaviours.ToArray())
                if (!b.m_Destroyed && b.isActiveAndEnabled) Messages.Send(b, message, arg);
        }

        // The window loses or gets the focus: the engine tells the application and every script.
        public static void SetFocus(bool focus)
        {
            Application.SetFocus(focus);
            SendToAll("OnApplicationFocus", focus);
        }

        // ---- objects ----
        internal static int SceneForNewObjects => SceneManager.SceneForNewObjects;
        internal static void RegisterObject(GameObject go) => s_Objects.Add(go);
        internal static IEnumerable<GameObject> LiveObjects() => s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset);
        internal static IEnumerable<GameObject> RootsOfScene(int scene) => LiveObjects().Where(g => g.transform.parent == null && g.m_Scene == scene);
        internal static int RootIndex(GameObject go) => RootsOfScene(go.m_Scene).ToList().IndexOf(go);

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject g in LiveObjects())
            {
                if (type.IsInstanceOfType(g) && (includeInactive || g.activeInHierarchy)) yield return g;
                foreach (Component c in g.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && (includeInactive || g.activeInHierarchy)) yield return c;
            }
            foreach (ScriptableObject so in ScriptableObject.s_Instances)
                if (!so.m_Destroyed && type.IsInstanceOfType(so)) yield return so;
        }

        // While deferred (a scene being built, a clone being made), Awake and OnEnable wait until the end.
        internal static void BeginDefer() { s_DeferDepth++; s_Deferred ??= new List<Behaviour>(); }
        internal static void EndDefer()
        {
            if (--s_DeferDepth > 0) return;
            var list = s_Deferred;
            s_Deferred = null;
            foreach (Behaviour b in list) Activate(b);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is Collider collider) s_Colliders.Add(collider);
            if (!(c is Behaviour b)) return;
            if (b is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (s_Deferred != null) s_Deferred.Add(b);
            else Activate(b);
        }

        static void Activate(Behaviour b)
        {
            if (b.m_Destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                if (b is MonoBehaviour) Messages.Send(b, "Awake", null);
                if (b.m_Destroyed || !b.gameObject.activeInHierarchy) return;
            }
            if (b.enabled && b is MonoBehaviour mb) Enable(mb);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = true;
            Messages.Send(b, "OnEnable", null);
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.m_OnEnableCalled) return;
            b.m_OnEnableCalled = false;
            Messages.Send(b, "OnDisable", null);
        }

        internal static Dictionary<GameObject, bool> ActiveStates(GameObject root) => root.SelfAndDescendants().ToDictionary(g => g, g => g.activeInHierarchy);

        internal static void ApplyActivation(GameObject root, Dictionary<GameObject, bool> before)
        {
            foreach (GameObject g in root.SelfAndDescendants().ToArray())
            {
                bool was = before.TryGetValue(g, out bool w) && w, now = g.activeInHierarchy;
                if (was == now) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!(c is Behaviour b) || c.m_Destroyed) continue;
                    if (now)
                    {
                        if (s_Deferred != null) { if (!s_Deferred.Contains(b)) s_Deferred.Add(b); }
                        else Activate(b);
                    }
                    else if (b is MonoBehaviour mb)
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                }
            }
        }

        internal static void QueueDestroy(Object obj) => s_DestroyQueue.Add(obj);
        internal static void DestroyLater(Object obj, float time) => s_DelayedDestroys.Add((obj, time));

        static void FlushDestroys()
        {
            while (s_DestroyQueue.Count > 0)
            {
                Object[] batch = s_DestroyQueue.ToArray();
                s_DestroyQueue.Clear();
                foreach (Object o in batch) if (!o.m_Destroyed) DestroyNow(o);
            }
            s_Objects.RemoveAll(g => g.m_Destroyed);
            s_Behaviours.RemoveAll(b => b.m_Destroyed);
            s_Colliders.RemoveAll(c => c.m_Destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                    foreach (Component c in go.m_Components.ToArray()) if (!(c is Transform)) DestroyComponent(c);
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    go.transform.m_Destroyed = true;
                    go.m_Destroyed = true;
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    if (obj is ScriptableObject so) { Messages.Send(so, "OnDisable", null); Messages.Send(so, "OnDestroy", null); ScriptableObject.s_Instances.Remove(so); }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                mb.CancelInvoke();
                if (mb.gameObject.activeInHierarchy) Disable(mb);
                if (mb.m_Awoken) Messages.Send(mb, "OnDestroy", null);
            }
            c.m_Destroyed = true;
            c.gameObject?.m_Components.Remove(c);
        }

        // Destroys every live object of the scene (or every scene but the kept one); used by scene loads.
        internal static void DestroyScene(Func<int, bool> sceneMatches)
        {
            foreach (GameObject g in LiveObjects().Where(g => g.transform.parent == null && sceneMatches(g.m_Scene)).ToArray()) DestroyNow(g);
            FlushDestroys();
        }
    }
}
