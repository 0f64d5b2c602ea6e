/*
 * Drives a whale's attacks each frame. It picks the nearest actor that attacked or bumped it,
 * sorts that actor by angle and distance into a jump, ram or sonar attack, and sets the animator's
 * AttackType. A wait coroutine then turns the whale, and for rams sinks it, before starting the
 * attack coroutine. Every attack path that runs to its end calls EndAttack, which restarts the
 * cooldown. AttackType left nonzero blocks new attacks, so the animator must return it to 0.
 */
using ActionAI;
using ActionAI.Core.AIControllers;
using ActionAI.NCExtended;
using ActionAI.NCExtended.NCConditions;
using ActionAI.Sensors;
using Actors.ActionAI;
using Evdarel;
using Evdarel.Data;
using Evdarel.Particles;
using NodeCanvas.Framework;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utils;
using WhaleAbilities;

public class MinkWhaleController : MonoListener
{
	public WhaleAIModel FishModel;

	[SerializeField]
	private AudioSource _slamAudio;

	[SerializeField]
	private AudioSource _sonarAudio;

	[SerializeField]
	private AudioSource _ramAudio;

	/// <summary>
	/// Cooldown left before the next target search; it only counts down while AttackType is 0.
	/// </summary>
	private float _timer;

	private AISkyActor _skyActor;

	private AIPlaneController _flyController;

	private AttackedBySensor _attackSensor;

	private HitByActorSensor _bumpSensor;

	/// <summary>
	/// Height at Awake; rams snap back to it.
	/// </summary>
	private float _initalSpawnHeight;

	private Blackboard _blackboard;

	/// <summary>
	/// Blackboard variable that exposes the current target to the behaviour graph, or null when
	/// nothing is in range.
	/// </summary>
	private Variable<Transform> _target;

	[SerializeField]
	[NCVariable(null, true)]
	private string _targetVariable = string.Empty;

	[SerializeField]
	private float _cooldown = 1f;

	/// <summary>
	/// Reused buffers, cleared before each fill so attacks do not allocate lists.
	/// </summary>
	private readonly List<ISkyActorView> _planes = new List<ISkyActorView>();

	private readonly List<Transform> _enemies = new List<Transform>();

	public float RamDamage => ProportionalRamDamage();

	public virtual IEncyclopediaWhaleEntry EncyclopediaWhale => FishModel;

	private void Awake()
	{
		_flyController = GetComponent<AIPlaneController>();
		_skyActor = GetComponent<AISkyActor>();
		_blackboard = GetComponent<Blackboard>();
		_attackSensor = GetComponentInChildren<AttackedBySensor>();
		_bumpSensor = GetComponentInChildren<HitByActorSensor>();
		_target = _blackboard.GetVariable<Transform>(_targetVariable);
		_initalSpawnHeight = base.transform.position.y;
		FishModel.R = GetComponent<Rigidbody>();
		FishModel.animator = GetComponentInChildren<Animator>();
		RegisterUpdate();
		RegisterGameState();
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		// Spawns the fish death particle where the whale was destroyed.
		ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.FishDeath, base.transform.position, null);
	}

	public void AddHarpoonCount()
	{
		FishModel.stuckHarpoons++;
		// Each harpoon slows the whale, clamped to 2–10. With AttackingSpeed 8 and a decrease of
		// 1.5, three harpoons give 3.5.
		FishModel.speed = Mathf.Clamp(FishModel.AttackingSpeed - (float)FishModel.stuckHarpoons * FishModel.SpeedDecreasePerHarpoon, 2f, 10f);
		_flyController.MinSpeed = FishModel.speed - 1f;
		_flyController.MaxSpeed = FishModel.speed;
	}

	public override void OnUpdate()
	{
		CheckForAttack();
	}

	public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
	{
		// A hooked whale becomes invulnerable once the dive starts.
		if (e.Value == GameModel.State.DIVE && _skyActor.IsHooked)
		{
			_skyActor.IsInvulnerable = true;
		}
	}

	private float ProportionalRamDamage()
	{
		// Squared velocity is mapped between speed and maxRamSpeed squared. With speed 4 and max
		// 10, the range is 4–100; a velocity of 7 gives 49, so t ≈ 0.47.
		float t = Mathf.InverseLerp(FishModel.speed, Mathf.Pow(FishModel.maxRamSpeed, 2f), FishModel.R.velocity.sqrMagnitude);
		return Mathf.Lerp(FishModel.MinRamDamage, FishModel.MaxRamDamage, t);
	}

	private void CheckForAttack()
	{
		// Attacks unless the whale is both hooked and below its harpoonable health.
		if (!_skyActor.IsHooked || !(_skyActor.CurrentHealth < FishModel.HarpoonableHealth))
		{
			AttackTarget();
		}
	}

	public void AttackTarget()
	{
		// A nonzero AttackType means an attack is still under way.
		if (FishModel.animator.GetInteger("AttackType") != 0)
		{
			return;
		}
		_timer -= Time.deltaTime;
		if (_timer < 0f)
		{
			_enemies.Clear();
			Vector3 position = base.transform.position;
			_enemies.AddRange(_attackSensor.HitBy);
			_enemies.AddRange(_bumpSensor.HitBy);
			Transform nearest = ActionAI.NCExtended.NCConditions.Filters.NCFilters.FindNearestActor(base.transform, _enemies);
			// Targets beyond AttackingRange are compared squared to avoid a square root; the
			// target is then cleared and the timer stays expired, so the search runs again next
			// frame.
			if (nearest == null || (nearest.position - position).sqrMagnitude > FishModel.AttackingRange * FishModel.AttackingRange)
			{
				_target.value = null;
				return;
			}
			_target.value = nearest;
			float angle = Vector3.SignedAngle(base.transform.forward, nearest.position - position, Vector3.up);
			FishModel.AttackRight = (FishModel.AttackLeft = (FishModel.AttackBack = (FishModel.AttackFront = false)));
			// Within 60° is front, beyond 125° is back, and otherwise the angle's sign picks the
			// side. For example, +90° counts as right.
			if (Mathf.Abs(angle) < 60f)
			{
				FishModel.AttackFront = true;
			}
			else if (Mathf.Abs(angle) > 125f)
			{
				FishModel.AttackBack = true;
			}
			else if (angle > 0f)
			{
				FishModel.AttackRight = true;
			}
			else
			{
				FishModel.AttackLeft = true;
			}
			int attackType = 0;
			// Side targets get the jump (2). Front or back targets get sonar (3) within
			// SonarMaxDistance and the ram (1) beyond it.
			if (FishModel.AttackRight || FishModel.AttackLeft)
			{
				attackType = 2;
			}
			else if (FishModel.AttackFront || FishModel.AttackBack)
			{
				attackType = ((!(Vector3.Distance(nearest.position, base.transform.position) > FishModel.SonarMaxDistance)) ? 3 : 1);
			}
			FishModel.animator.SetInteger("AttackType", attackType);
			ProcessWhaleAttack(attackType, nearest);
		}
	}

	private void ProcessWhaleAttack(int currentAttackType, Transform enemy)
	{
		StopCoroutine("WaitForAttack");
		StartCoroutine(WaitForAttack(currentAttackType, enemy));
	}

	public void ApplyJumpDamage()
	{
		_slamAudio.Play();
		_planes.Clear();
		GameView.Instance.LevelView.ActorManager.GetNearPlanesNonAlloc(base.transform.position, FishModel.JumpAttackRadius, _skyActor, _planes, true);
		float sqrRadius = FishModel.JumpAttackRadius * FishModel.JumpAttackRadius;
		Vector3 position = base.transform.position;
		// Damage falls from max at the centre toward min at the edge by squared-distance fraction.
		// With radius 10, a plane 5 away gives 0.25, so max 40 and min 10 give 32.5. The push is
		// outward and scales with that damage.
		for (int i = _planes.Count - 1; i >= 0; i--)
		{
			Vector3 offset = _planes[i].myTransform.position - position;
			float damage = Mathf.Lerp(FishModel.JumpMaxAttackDamage, FishModel.JumpMinAttackDamage, offset.sqrMagnitude / sqrRadius);
			_planes[i].GotAttackedBy(_skyActor, damage, false);
			_planes[i].myRigidbody.AddForce(offset.normalized * FishModel.JumpForce * damage, ForceMode.Impulse);
		}
	}

	private void EndAttack(int currentAttack)
	{
		// Restarts the cooldown that AttackTarget counts down.
		_timer = _cooldown;
		if (currentAttack == 2)
		{
			FishModel.animator.SetTrigger("WaitEnd");
		}
		FishModel.animator.SetTrigger("AttackEnd");
	}

	private IEnumerator WaitForAttack(int currentAttack, Transform enemy)
	{
		// Ram and sonar first ease the whale toward the enemy over AverageAttackWaitTime. A
		// vanished enemy ends both the wait and the attack at once.
		if (currentAttack == 1 || currentAttack == 3)
		{
			Quaternion iniRot = base.transform.rotation;
			Vector3 sinkPos = base.transform.position + new Vector3(0f, FishModel.RamSinkHeight);
			for (float t = 0f; t < FishModel.AverageAttackWaitTime; t += Time.deltaTime)
			{
				if (enemy == null)
				{
					EndAttackWait(currentAttack, null);
					EndAttack(currentAttack);
					StopCoroutine("WaitForAttack");
					yield break;
				}
				Vector3 dirToEnemy = enemy.position - base.transform.position;
				Quaternion lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);
				float time = Mathf.InverseLerp(0f, FishModel.AverageAttackWaitTime, t);
				float ease = Ease.GetEase(FishModel.RotationEasing, time, 0f, 1f);
				base.transform.rotation = Quaternion.Lerp(iniRot, lookRot, ease);
				_flyController.Rotation = base.transform.rotation;
				if (currentAttack == 1)
				{
					// Lerps from the current position each frame, so the whale keeps closing on
					// the sink point.
					base.transform.position = Vector3.Lerp(base.transform.position, sinkPos, ease);
				}
				yield return null;
			}
		}
		else
		{
			// The jump waits just one frame before starting.
			yield return null;
		}
		EndAttackWait(currentAttack, enemy);
	}

	private void EndAttackWait(int currentAttack, Transform enemy)
	{
		FishModel.animator.SetInteger("AttackType", currentAttack);
		FishModel.animator.SetTrigger("WaitEnd");
		// With no enemy, no attack coroutine is started.
		if (!(enemy == null))
		{
			switch (currentAttack)
			{
			case 1:
				StartCoroutine(RamAndAim(enemy));
				break;
			case 2:
				StartCoroutine(JumpAndStamp());
				break;
			case 3:
				StartCoroutine(SonarAndAim(enemy));
				break;
			default:
				StartCoroutine(JumpAndStamp());
				break;
			}
		}
	}

	private IEnumerator JumpAndStamp()
	{
		// Durations are counts of physics steps: with a fixedDeltaTime of 0.02, the rise takes
		// 0.34 s and the fall 0.12 s.
		float goUpDuration = 17f * Time.fixedDeltaTime;
		float goDownDuration = 6f * Time.fixedDeltaTime;
		Vector3 jumpPos = base.transform.position + new Vector3(0f, FishModel.JumpHeight);
		Vector3 origin = base.transform.position;
		for (float t = 0f; t < goUpDuration; t += Time.deltaTime)
		{
			float time = Mathf.InverseLerp(0f, goUpDuration, t);
			base.transform.position = Vector3.Lerp(origin, jumpPos, time);
			yield return null;
		}
		yield return new WaitForSeconds(FishModel.JumpMaintainDuration);
		Vector3 landPos = base.transform.position;
		// Lands on the current layer's height.
		landPos.y = PlayerSettings.Level_Y_Interval * (float)GameView.Instance.LevelView.CurrentLayer;
		Vector3 goDownStart = base.transform.position;
		for (float t = 0f; t < goDownDuration; t += Time.deltaTime)
		{
			float time = Mathf.InverseLerp(0f, goDownDuration, t);
			base.transform.position = Vector3.Lerp(goDownStart, landPos, time);
			yield return null;
		}
		base.transform.position = landPos;
		EndAttack(2);
	}

	private IEnumerator RamAndAim(Transform enemy)
	{
		if (enemy == null)
		{
			EndAttack(1);
			yield break;
		}
		_ramAudio.Play();
		_flyController.Rotation = Quaternion.LookRotation(enemy.position - base.transform.position, Vector3.up);
		// The impulse is scaled by mass, so the speed gained does not depend on the rigidbody's
		// mass.
		FishModel.R.AddForce(base.transform.forward * FishModel.R.mass * FishModel.RamForce, ForceMode.Impulse);
		Vector3 heightLerp = base.transform.position;
		heightLerp.y = _initalSpawnHeight;
		base.transform.position = heightLerp;
		// Force follows the raw offset, so pushing is stronger when farther away. It continues
		// until squared velocity drops to speed or the enemy is gone.
		while (enemy != null && FishModel.R.velocity.sqrMagnitude > FishModel.speed)
		{
			Vector3 dirToEnemy = enemy.position - base.transform.position;
			FishModel.R.AddForce(dirToEnemy * FishModel.R.mass * FishModel.RamForce, ForceMode.Force);
			yield return null;
		}
		EndAttack(1);
	}

	private IEnumerator SonarAndAim(Transform enemy)
	{
		if (enemy == null)
		{
			EndAttack(3);
			yield break;
		}
		Quaternion iniRot = base.transform.rotation;
		Vector3 pos = base.transform.position;
		Vector3 dirToEnemy = enemy.position - pos;
		Vector3 sonarStart = pos + base.transform.forward * 12f;
		ParticlePoolObject sonar = ParticleSpawner.Instance.RequestRotatedParticle(ParticleSpawner.ParticleType.WhaleSonarAttack, sonarStart, null, base.transform.rotation);
		SonarCollision collisionHandler = sonar.GetComponentInChildren<SonarCollision>();
		collisionHandler.ForceStrength = FishModel.SonarForce;
		collisionHandler.Source = _skyActor;
		collisionHandler.DamagePerCollision = FishModel.SonarDamage;
		_sonarAudio.Play();
		for (float t = 0f; t < FishModel.SonarDuration; t += Time.deltaTime)
		{
			// Turns toward the enemy's direction as captured at the start, not its live position.
			Quaternion lookRot = Quaternion.LookRotation(dirToEnemy, Vector3.up);
			float time = Mathf.InverseLerp(0f, FishModel.SonarDuration, t);
			base.transform.rotation = Quaternion.Lerp(iniRot, lookRot, time);
			_flyController.Rotation = base.transform.rotation;
			yield return null;
		}
		ParticleSystem particles = sonar.GetComponent<ParticleSystem>();
		ParticleSystem.EmissionModule emission = particles.emission;
		// Stops new emission only, so particles already sent still travel.
		emission.rateOverTime = 0f;
		EndAttack(3);
	}
}
