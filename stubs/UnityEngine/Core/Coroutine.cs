// Stand-in for Unity's coroutines and yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Runs each coroutine as a stack of enumerators: Step advances the top one until it yields,
    /// pushes a yielded enumerator and runs it at once, and pops finished ones, stopping when the
    /// stack is empty. The yielded value sets a phase and an optional readiness test, which the
    /// host's frame loop checks before stepping again. A coroutine that finishes or fails wakes the
    /// coroutines waiting on it.
    /// </summary>
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        float m_Until;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; m_Until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_Until;
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => !m_Predicate();
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting => m_Predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;
        internal float m_Progress;
        public bool isDone => m_IsDone;
        public float progress => m_Progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed;
        internal void Complete() { m_Progress = 1f; m_IsDone = true; completed?.Invoke(this); }
    }

    internal enum WaitPhase { Update, Fixed, EndOfFrame }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal string m_MethodName;
        readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal WaitPhase m_Phase;
        Func<bool> m_Ready;
        internal bool m_Done;
        List<Coroutine> m_Waiters;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner; m_Root = routine;
            m_Stack.Push(routine);
        }

        internal bool IsReady(WaitPhase phase) => !m_Done && phase == m_Phase && (m_Ready == null || m_Ready());

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Owner.m_Coroutines.Remove(this);
            if (m_Waiters != null) foreach (Coroutine w in m_Waiters.ToArray()) w.Resume();
        }

        void Resume() { if (!m_Done && m_Ready != null && m_Ready()) Step(); }

        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Stop(); return; }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0) { Stop(); return; }
                    continue;
                }
                object y = top.Current;
                m_Ready = null; m_Phase = WaitPhase.Update;
                switch (y)
                {
                    case null: break;
                    case WaitForSeconds w: { float until = Time.time + w.m_Seconds; m_Ready = () => Time.time >= until; break; }
                    case WaitForFixedUpdate _: m_Phase = WaitPhase.Fixed; break;
                    case WaitForEndOfFrame _: m_Phase = WaitPhase.EndOfFrame; break;
                    case AsyncOperation op: if (op.isDone) continue; m_Ready = () => op.isDone; break;
                    case Coroutine c:
                        if (c.m_Done) continue;
                        (c.m_Waiters ??= new List<Coroutine>()).Add(this);
                        m_Ready = () => c.m_Done; break;
                    case IEnumerator nested: m_Stack.Push(nested); continue;
                }
                return;
            }
        }
    }
}
