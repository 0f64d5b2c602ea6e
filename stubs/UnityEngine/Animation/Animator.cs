// Stand-in for Unity's Animator, AnimatorStateInfo, RuntimeAnimatorController and
// StateMachineBehaviour (engine stand-in): parameters are kept and the last played state is
// reported with its time; no poses are computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips = new AnimationClip[0];
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();
        readonly Dictionary<int, string> m_State = new Dictionary<int, string>();
        readonly Dictionary<int, float> m_Start = new Dictionary<int, float>();
        float m_Speed = 1f, m_Played, m_PlayedAt;

        public float speed
        {
            get => m_Speed;
            set { m_Played = Played; m_PlayedAt = Time.time; m_Speed = value; }
        }

        float Played => m_Played + (Time.time - m_PlayedAt) * m_Speed;

        T Get<T>(string name) => m_Params.TryGetValue(name, out object v) && v is T t ? t : default;

        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public void SetTrigger(string name) => m_Params[name] = true;
        public void ResetTrigger(string name) => m_Params[name] = false;

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            int l = layer < 0 ? 0 : layer;
            m_State[l] = stateName;
            float t = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_Start[l] = Played - t * Length(stateName);
        }

        /// <summary>
        /// CrossFade ignores the transition duration and switches at once, just as Play does. Unity
        /// blends the two states over that duration.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
            => Play(stateName, layer, normalizedTimeOffset);

        /// <summary>
        /// The length comes from a controller clip whose name equals the state name, or is 1 second
        /// when no clip matches. Unity takes it from the state's own motion, whatever that clip is
        /// called.
        /// </summary>
        float Length(string state)
        {
            if (runtimeAnimatorController != null)
                foreach (AnimationClip c in runtimeAnimatorController.animationClips)
                    if (c != null && c.name == state) return c.length;
            return 1f;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            m_State.TryGetValue(layerIndex, out string state);
            m_Start.TryGetValue(layerIndex, out float start);
            float length = Length(state);
            return new AnimatorStateInfo { length = length, normalizedTime = length > 0f ? (Played - start) / length : 0f };
        }
    }
}
