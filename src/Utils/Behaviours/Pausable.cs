/*
 * Freezes and later restores the components on one game object, and lets every registered instance
 * be paused or resumed together. Instances register themselves in a shared static set and list on
 * Awake and OnEnable; PauseAll, ResumeAll and TogglePauseAll walk that list backwards and drop
 * destroyed entries. Pause records each handled component's state behind a per-component
 * HasBeenSet flag and then freezes it, and Resume restores from those records and clears the
 * flags, so the two calls are meant to alternate. OnPause fires before instances pause, and
 * OnResume fires after they resume.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Utils.Behaviours
{
	[AddComponentMenu("Utils/Behaviours/Pausable")]
	public class Pausable : MonoBehaviour
	{
		#region events
		public static System.Action OnPause;
		public static System.Action OnResume;
		#endregion

		#region fields
		/// <summary>
		/// The set rejects duplicates, since Awake and OnEnable both register; the list gives an
		/// index order that can be walked backwards while removing.
		/// </summary>
		private static HashSet<Pausable> HashedPausables = new HashSet<Pausable>();
		private static List<Pausable> Pausables = new List<Pausable>();

		private bool paused;

		private bool trailRendererHasBeenSet;
		private TrailRenderer trailRenderer;
		private float trailRendererTime;

		[Tooltip("Determines wheter to pause the trailrenderer component or not.")]
		public bool PauseTrailRenderer = true;

		private bool animationHasBeenSet;

		[Tooltip("Determines wheter to pause the animator component or not.")]
		public bool PauseAnimator = true;

		private bool animatorHasBeenSet;
		private float animatorSpeed;

		[Tooltip("Determines wheter to pause the animations component or not.")]
		public bool PauseAnimations = true;

		private bool rigidbodyHasBeenSet;
		private Vector3 rigidbodyVelocity;
		private Vector3 rigidbodyAngularVelocity;
		private bool rigidbodyIsKinematic;

		[Tooltip("Determines wheter to pause the rigidbody component or not.")]
		public bool PauseRigidbody = true;

		private bool particleSystemHasBeenSet;
		private bool particleSystemIsPlaying;

		[Tooltip("Determines wheter to pause the particle system component or not.")]
		public bool PauseParticleSystem = true;

		private bool audioSourceHasBeenSet;
		private bool audioSourceIsPlaying;

		[Tooltip("Determines wheter to pause the audio source component or not.")]
		public bool PauseAudioSource = true;

		private bool rendererHasBeenSet;
		private bool rendererIsEnabled;
		[Tooltip("Determines wheter to pause the renderer component or not.")]

		public bool PauseRenderer;

		private bool aiAgentHasBeenSet;
		private ActionAI.Core.AIAgents.AIAgent myAIAgent;
		private bool aiAgentIsEnabled;

		public bool PauseAIAgent = true;

		private bool monoBehaviourHasBeenSet;
		/// <summary>
		/// Enabled state of every MonoBehaviour seen at Pause time, used by Resume; it is filled
		/// only while monoBehaviourHasBeenSet is true.
		/// </summary>
		private Dictionary<MonoBehaviour, bool> monoBehaviourEnabled = new Dictionary<MonoBehaviour, bool>();

		[Tooltip("Determines wheter to pause the mono behaviour components or not.")]
		public bool PauseMonoBehaviours = true;
		[Tooltip("The mono behaviours that are excluded from pausing. Only mono behaviours from this object will be handled correctly.")]
		public List<MonoBehaviour> ExcludeMonoBehaviours = new List<MonoBehaviour>();

		#endregion

		#region public
		/// <summary>
		/// Flips each instance on its own, so a mix of paused and running objects stays mixed;
		/// neither OnPause nor OnResume is raised.
		/// </summary>
		public static void TogglePauseAll()
		{
			// Destroyed entries are pruned here, as in PauseAll and ResumeAll.
			for (int i = Pausables.Count - 1; i >= 0; --i)
			{
				var p = Pausables[i];

				// Unity's overloaded == makes a destroyed component compare equal to null, so this
				// catches objects destroyed while still in the list.
				if (p == null)
				{
					HashedPausables.Remove(Pausables[i]);
					Pausables.RemoveAt(i);
					continue;
				}

				p.TogglePause();
			}
		}

		public static void PauseAll()
		{
			if (OnPause != null)
				OnPause();

			for (int i = Pausables.Count - 1; i >= 0; --i)
			{
				var pausable = Pausables[i];

				if (pausable == null)
				{
					HashedPausables.Remove(Pausables[i]);
					Pausables.RemoveAt(i);
					continue;
				}

				pausable.Pause();
			}
		}

		public static void ResumeAll()
		{
			for (int i = Pausables.Count - 1; i >= 0; --i)
			{
				var pausable = Pausables[i];

				if (pausable == null)
				{
					HashedPausables.Remove(Pausables[i]);
					Pausables.RemoveAt(i);
					continue;
				}

				pausable.Resume();
			}

			// Raised after every instance has resumed, mirroring OnPause, which fires before any
			// instance pauses.
			if (OnResume != null)
				OnResume();
		}

		public bool IsPaused
		{
			get { return paused; }
		}

		#endregion

		#region unity calls
		void Awake()
		{
			// HashSet.Add returns false for an instance already registered, so reaching both Awake
			// and OnEnable adds it to the list only once.
			if (HashedPausables.Add(this))
				Pausables.Add(this);

			var aIAgent = GetComponent<ActionAI.Core.AIAgents.AIAgent>();
			myAIAgent = aIAgent;
			if (aIAgent != null)
			{
				// The agent is left out of the generic MonoBehaviour pass because the PauseAIAgent
				// branch handles it with its own saved flag; if PauseAIAgent is false, the agent
				// keeps running.
				ExcludeMonoBehaviours.Add(aIAgent);
			}
		}

		void OnEnable()
		{
			if (HashedPausables.Add(this))
				Pausables.Add(this);
		}

		#endregion

		#region pausing

		public void TogglePause()
		{
			if (paused)
				Resume();
			else
				Pause();
		}

		/// <summary>
		/// Each branch runs only when its flag is clear, so a second Pause does not overwrite the
		/// saved values: an animator at speed 1.5 stores 1.5 and goes to 0, a repeat call skips it,
		/// and Resume puts back 1.5. Components missing from the object leave their flag false.
		/// </summary>
		public void Pause()
		{
			if (PauseTrailRenderer && !trailRendererHasBeenSet)
			{
				trailRenderer = GetComponent<TrailRenderer>();
				if (trailRenderer != null)
				{
					trailRendererTime = trailRenderer.time;
					// An infinite lifetime keeps the existing trail points from fading while
					// paused.
					trailRenderer.time = float.PositiveInfinity;
					trailRendererHasBeenSet = true;
				}
			}

			if (PauseAnimations && !animationHasBeenSet)
			{
				var animation = GetComponent<Animation>();
				if (animation != null)
				{
					foreach (AnimationState state in animation)
					{
						state.speed = 0;
					}

					animationHasBeenSet = true;
				}
			}

			if (PauseAnimator && !animatorHasBeenSet)
			{
				var animator = GetComponent<Animator>();
				if (animator != null)
				{
					animatorSpeed = animator.speed;
					animatorHasBeenSet = true;
					animator.speed = 0.0f;
				}
			}

			if (PauseRigidbody && !rigidbodyHasBeenSet)
			{
				var myRigidbody = GetComponent<Rigidbody>();
				if (myRigidbody != null)
				{
					rigidbodyVelocity = myRigidbody.velocity;
					rigidbodyAngularVelocity = myRigidbody.angularVelocity;
					rigidbodyIsKinematic = myRigidbody.isKinematic;
					rigidbodyHasBeenSet = true;
					// Velocities are saved before being zeroed and the body is made kinematic, so
					// Resume can hand back the exact motion.
					myRigidbody.velocity = Vector3.zero;
					myRigidbody.angularVelocity = Vector3.zero;
					myRigidbody.isKinematic = true;
				}
			}

			if (PauseParticleSystem && !particleSystemHasBeenSet)
			{
				var particleSystem = GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					particleSystemIsPlaying = particleSystem.isPlaying;
					particleSystemHasBeenSet = true;
					// Only a playing system is paused, and Resume plays it again only if it was
					// playing, so a stopped system stays stopped.
					if (particleSystemIsPlaying)
						particleSystem.Pause(true);
				}
			}

			if (PauseAudioSource && !audioSourceHasBeenSet)
			{
				var audioSource = GetComponent<AudioSource>();
				if (audioSource != null)
				{
					audioSourceIsPlaying = audioSource.isPlaying;
					audioSourceHasBeenSet = true;
					if (audioSourceIsPlaying)
						audioSource.Pause();
				}
			}

			if (PauseRenderer && !rendererHasBeenSet)
			{
				var myRenderer = GetComponent<Renderer>();
				if (myRenderer != null)
				{
					rendererIsEnabled = myRenderer.enabled;
					rendererHasBeenSet = true;
				}
			}

			if (PauseAIAgent && !aiAgentHasBeenSet &&  myAIAgent != null)
			{
				aiAgentIsEnabled = myAIAgent.enabled;
				myAIAgent.enabled = false;
				aiAgentHasBeenSet = true;
			}

			if (PauseMonoBehaviours && !monoBehaviourHasBeenSet)
			{
				monoBehaviourEnabled.Clear();

				foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
				{
					if (m == null)
						continue;

					// The state is recorded for every component, including this one and excluded
					// ones, but only the others are disabled.
					monoBehaviourEnabled.Add(m, m.enabled);

					if (m == this || ExcludeMonoBehaviours.Contains(m))
						continue;

					m.enabled = false;
				}

				monoBehaviourHasBeenSet = true;
			}

			paused = true;
		}

		public void Resume()
		{
			// Only branches whose flag Pause set do anything, so calling Resume without a prior
			// Pause just sets paused to false.
			if (trailRendererHasBeenSet)
			{
				trailRenderer.time = trailRendererTime;
				trailRendererHasBeenSet = false;
			}

			if (animatorHasBeenSet)
			{
				var animator = GetComponent<Animator>();
				if (animator != null)
				{
					animator.speed = animatorSpeed;
					animatorHasBeenSet = false;
				}
			}

			if (animationHasBeenSet)
			{
				var animation = GetComponent<Animation>();
				foreach (AnimationState state in animation)
				{
					// No per-state speed is saved, so every state is set to 1.
					state.speed = 1;
				}
				animationHasBeenSet = false;
			}

			if (rigidbodyHasBeenSet)
			{
				var myRigidbody = GetComponent<Rigidbody>();
				if (myRigidbody != null)
				{
					myRigidbody.velocity = rigidbodyVelocity;
					myRigidbody.angularVelocity = rigidbodyAngularVelocity;
					myRigidbody.isKinematic = rigidbodyIsKinematic;
					rigidbodyHasBeenSet = false;
				}
			}

			if (particleSystemHasBeenSet)
			{
				var particleSystem = GetComponent<ParticleSystem>();
				if (particleSystem != null)
				{
					if (particleSystemIsPlaying)
						particleSystem.Play(true);
					particleSystemHasBeenSet = false;
				}
			}

			if (audioSourceHasBeenSet)
			{
				var audioSource = GetComponent<AudioSource>();
				if (audioSource != null)
				{
					if (audioSourceIsPlaying)
						audioSource.Play();
					audioSourceHasBeenSet = false;
				}
			}

			if (rendererHasBeenSet)
			{
				var myRenderer = GetComponent<Renderer>();
				if (myRenderer != null)
				{
					myRenderer.enabled = rendererIsEnabled;
					rendererHasBeenSet = false;
				}
			}

			if (aiAgentHasBeenSet && myAIAgent != null)
			{
				myAIAgent.enabled = aiAgentIsEnabled;
				aiAgentHasBeenSet = false;
			}

			if (monoBehaviourHasBeenSet)
			{
				foreach (MonoBehaviour m in GetComponents<MonoBehaviour>())
				{
					if (m == this || ExcludeMonoBehaviours.Contains(m))
						continue;

					// Only behaviours recorded at Pause time are restored; ones added since then
					// keep whatever state they have.
					if (monoBehaviourEnabled != null && m != null && monoBehaviourEnabled.ContainsKey(m))
						m.enabled = monoBehaviourEnabled[m];
				}
				// Clearing drops the references to the recorded behaviours until the next Pause.
				monoBehaviourEnabled.Clear();

				monoBehaviourHasBeenSet = false;
			}

			paused = false;
		}

		#endregion
	}
}
