// Stand-in for Unity's Component, Behaviour and MonoBehaviour: the script life cycle, coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject != null ? m_GameObject.name : base.name; set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public bool CompareTag(string tag) => m_GameObject.CompareTag(tag);

        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(string type) => m_GameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => m_GameObject.TryGetComponent(out component);
        public bool TryGetComponent(Type type, out Component component) => m_GameObject.TryGetComponent(type, out component);
        public Component[] GetComponents(Type type) => m_GameObject.GetComponents(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public void GetComponents(Type type, List<Component> results) => m_GameObject.GetComponents(type, results);
        public Component GetComponentInChildren(Type t, bool includeInactive = false) => m_GameObject.GetComponentInChildren(t, includeInactive);
        public T GetComponentInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type t, bool includeInactive = false) => m_GameObject.GetComponentsInChildren(t, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => m_GameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) => m_GameObject.GetComponentsInChildren(includeInactive, result);
        public void GetComponentsInChildren<T>(List<T> result) => m_GameObject.GetComponentsInChildren(result);
        public Component GetComponentInParent(Type t) => m_GameObject.GetComponentInParent(t);
        public T GetComponentInParent<T>() => m_GameObject.GetComponentInParent<T>();
        public T GetComponentInParent<T>(bool includeInactive) => m_GameObject.GetComponentInParent<T>(includeInactive);
        public Component[] GetComponentsInParent(Type t, bool includeInactive = false) => m_GameObject.GetComponentsInParent(t, includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => m_GameObject.GetComponentsInParent<T>(includeInactive);
        public void GetComponentsInParent<T>(bool includeInactive, List<T> results) => m_GameObject.GetComponentsInParent(includeInactive, results);

        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => m_GameObject.SendMessage(methodName, value);
        public void SendMessage(string methodName, SendMessageOptions options) => m_GameObject.SendMessage(methodName, options);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => m_GameObject.SendMessage(methodName, value, options);
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => m_GameObject.SendMessageUpwards(methodName, value, options);
        public void BroadcastMessage(string methodName) => m_GameObject.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => m_GameObject.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, SendMessageOptions options) => m_GameObject.BroadcastMessage(methodName, options);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => m_GameObject.BroadcastMessage(methodName, parameter, options);
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;
        [NonSerialized] internal bool m_Awoken, m_Started, m_OnEnableCalled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (this is MonoBehaviour mb && m_GameObject != null && m_GameObject.activeInHierarchy && m_Awoken)
                {
                    if (value) EngineHost.Enable(mb); else EngineHost.Disable(mb);
                }
            }
        }
        public bool isActiveAndEnabled => m_Enabled && m_GameObject != null && m_GameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();
        [NonSerialized] internal readonly List<InvokeEntry> m_Invokes = new List<InvokeEntry>();

        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }
        public static void print(object message) => Debug.Log(message);

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_GameObject == null || !m_GameObject.activeInHierarchy || m_Destroyed)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            m_Coroutines.Add(co);
            co.Step();
            return co;
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var routine = Messages.Invoke(this, methodName, value) as IEnumerator;
            if (routine == null) return null;
            var co = StartCoroutine(routine);
            if (co != null) co.m_MethodName = methodName;
            return co;
        }
        public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) { foreach (var c in m_Coroutines.Where(c => c.m_Root == routine).ToList()) c.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopCoroutine(string methodName) { foreach (var c in m_Coroutines.Where(c => c.m_MethodName == methodName).ToList()) c.Stop(); }
        public void StopAllCoroutines() { foreach (var c in m_Coroutines.ToList()) c.Stop(); }

        public void Invoke(string methodName, float time) => m_Invokes.Add(new InvokeEntry { Method = methodName, Due = Time.time + time, Rate = -1f });
        /// <summary>
        /// A repeat rate of zero or less gives a single call here, because RunInvokes drops entries
        /// whose Rate is not above zero. Unity throws for such a rate.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate) => m_Invokes.Add(new InvokeEntry { Method = methodName, Due = Time.time + time, Rate = repeatRate });
        public void CancelInvoke() => m_Invokes.Clear();
        public void CancelInvoke(string methodName) => m_Invokes.RemoveAll(i => i.Method == methodName);
        public bool IsInvoking() => m_Invokes.Count > 0;
        public bool IsInvoking(string methodName) => m_Invokes.Any(i => i.Method == methodName);

        internal void RunInvokes()
        {
            foreach (InvokeEntry e in m_Invokes.ToArray())
            {
                if (e.Due > Time.time || !m_Invokes.Contains(e)) continue;
                if (e.Rate > 0f) e.Due += e.Rate; else m_Invokes.Remove(e);
                Messages.Send(this, e.Method, null);
                if (m_Destroyed) return;
            }
        }
    }

    internal class InvokeEntry
    {
        public string Method;
        public float Due, Rate;
    }
}
