/*
 * Spawns one pooled particle effect each time an animator state is entered, once the state's
 * normalized time reaches TimeToSpawn, and schedules the particle's deactivation through a
 * coroutine on the parent AISkyActor.
 */
using Actors.ActionAI;
using Evdarel;
using Evdarel.Particles;
using Evdarel.Utilities;
using UnityEngine;

public class MechanimParticleSpawner : StateMachineBehaviour
{
	public ParticleSpawner.ParticleType ParticleFx;

	public Vector3 LocalPositionOffset;

	private bool _spawned;

	private AISkyActor _actor;

	[Range(0f, 1f)]
	public float TimeToSpawn;

	public bool ParentToObject;

	public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		_spawned = false;
		_actor = animator.GetComponentInParent<AISkyActor>();
	}

	public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// _spawned is cleared on each entry, so this fires once per entry; a TimeToSpawn of 0.5
		// fires halfway through the first play of the state.
		if (!_spawned && stateInfo.normalizedTime >= TimeToSpawn)
		{
			_spawned = true;
			GameObject particleObject = ParticleSpawner.Instance.RequestParticleWithReference(ParticleFx, animator.transform.position + LocalPositionOffset, null);
			if (ParentToObject)
			{
				particleObject.transform.SetParent(animator.transform, true);
				particleObject.transform.rotation = animator.transform.rotation;
				// Reapplies the offset in the parent's local space, replacing the world-space
				// offset used at spawn.
				particleObject.transform.localPosition = LocalPositionOffset;
			}
			ParticlePoolObject particle = particleObject.GetComponent<ParticlePoolObject>();
			_actor.StartCoroutine(CoroutineUtils.ExecuteDelayed(particle.Deactivate, 3f));
		}
	}
}
