/*
 * Announces a boss to listeners while the player is inside a trigger sphere around it, and
 * withdraws the announcement once the player has been outside for MaxDisplayTime seconds. The
 * static in-bound and out-bound events are shared by every instance, and the music pair fires only
 * when TransitionToBossMusic is set. On the first entry, a one-time intro detaches the boss
 * camera's target and keeps it aimed from the boss toward the player. A coroutine then eases
 * Time.timeScale down to a slow-motion value, holds it, and eases it back up. CancelBossCamIntro
 * restores time scale, camera and rigidbody interpolation when the component is disabled or
 * destroyed, or when the actor is being destroyed.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Evdarel;

/// <summary>
/// Awake still adds a SphereCollider itself if GetComponent finds none.
/// </summary>
[RequireComponent(typeof(SphereCollider))]
public class EnemyNotifier : MonoBehaviour
{
	public float[] Stages;

	/// <summary>
	/// Subscribers receive the actor view and DisplayName; the out-bound events carry only the
	/// actor.
	/// </summary>
	public static System.Action<ISkyActorView, string> OnBossInBound;
	public static System.Action<ISkyActorView> OnBossOutBound;

	public static System.Action<ISkyActorView, string> OnBossInBoundMusic;
	public static System.Action<ISkyActorView> OnBossOutBoundMusic;		

	public string DisplayName = "BOSS";

	public float HeightDistanceTolerance = 10f;
	public float VisibilityRadius = 10f;
	public bool TransitionToBossMusic = true;

	/// <summary>
	/// Seconds since the last trigger contact before Update raises the out-bound events; with
	/// enterTime 12 and MaxDisplayTime 5, they fire on the first frame at or after Time.time 17.
	/// </summary>
	public float MaxDisplayTime = 5f;

	private SphereCollider SC;
	/// <summary>
	/// Set on enter and refreshed on every stay frame, so it holds the last moment the player was
	/// inside.
	/// </summary>
	float enterTime = 0f;
	bool shown= false;
	GameObject bossCam;
	Cinemachine.CinemachineVirtualCamera vCam;
	/// <summary>
	/// Only InitalizeBossIntro's first call is gated by this; it is set once and not cleared here,
	/// so the intro plays once per component.
	/// </summary>
	bool firstEnter = false;

	#region BossCam


	bool targetLocked = false;
	Vector3 camDir;
	/// <summary>
	/// Parent of the transposer target before the intro detached it; the end of the intro or
	/// CancelBossCamIntro reattaches the target to it.
	/// </summary>
	Transform origParent;
	ISkyActorView myAISkyActor;
	/// <summary>
	/// Handle of the running intro coroutine so it can be stopped; the routine sets it back to null
	/// when it finishes.
	/// </summary>
	IEnumerator slowMoRoutineCache;

	#endregion BossCam




	void Awake () 
	{
		myAISkyActor = GetComponentInParent<ISkyActorView> ();

		// The first child, if any, is taken as the boss camera rig; with no children bossCam stays
		// null and the intro returns early.
		if (transform.childCount > 0)
		{
			bossCam = transform.GetChild(0).gameObject;
			vCam = bossCam.GetComponentInChildren<Cinemachine.CinemachineVirtualCamera>();
		}


		SC = GetComponent<SphereCollider>();
		if (SC == null)
		{
			gameObject.AddComponent<SphereCollider>();
			SC = GetComponent<SphereCollider>();
		}

		// The trigger radius is copied once here, so later changes to VisibilityRadius do not
		// resize it.
		SC.radius = VisibilityRadius;
		SC.isTrigger = true;

		// If the actor is destroyed mid-intro, the intro is cancelled so the game does not stay in
		// slow motion.
		myAISkyActor.OnBeingDestroyed += onBeingDestroyed;
	}

	void OnDisable ()
	{
		// Disabling counts as leaving, so this fires whether or not the boss was currently shown.
		if (OnBossOutBound != null)
			OnBossOutBound (myAISkyActor);

		myAISkyActor.OnBeingDestroyed -= onBeingDestroyed;

		CancelBossCamIntro ();
	}

	void onBeingDestroyed(object sender, EventArgs<ISkyActorView> sav)
	{
		CancelBossCamIntro();
	}

	void OnDestroy ()
	{
		if (TransitionToBossMusic && OnBossOutBoundMusic != null)
			OnBossOutBoundMusic (myAISkyActor);
		
		if (OnBossOutBound != null)
			OnBossOutBound (myAISkyActor);

		myAISkyActor.OnBeingDestroyed -= onBeingDestroyed;

		CancelBossCamIntro ();
	}

	void Update()
	{
		// Because OnTriggerStay keeps refreshing enterTime, this timer only runs out after the
		// player leaves; clearing shown makes the out-bound events fire once per visit.
		if (shown && Time.time >= enterTime + MaxDisplayTime)
		{
			shown = false;
			if (TransitionToBossMusic && OnBossOutBoundMusic != null)
				OnBossOutBoundMusic (myAISkyActor);

			if (OnBossOutBound != null)
				OnBossOutBound (myAISkyActor);
		}
	}

	void LateUpdate ()
	{
		if (targetLocked)
		{
			// The target sits on the line from the boss toward the player, at the player's
			// distance but never closer than BossCamMinDistance; with the player 4 units away and
			// a minimum of 10, it lands 10 units out, beyond the player.
			camDir = GameView.Instance.LevelView.PlayerTransform.position - transform.position;
			float dist = Vector3.Distance(transform.position, GameView.Instance.LevelView.PlayerTransform.position);

			if (dist < GameModeSettings.Current.BossCamMinDistance)
			{
				dist = GameModeSettings.Current.BossCamMinDistance;
			}

			Vector3 target = transform.position + camDir.normalized * dist;

			vCam.CameraTransposerTarget.transform.position = target;
		}
	}

	void OnTriggerEnter(Collider other)
	{
		// Outside the LEVEL state, entries raise no intro and no announcement.
		if (GameView.Instance.CurrentState != GameModel.State.LEVEL )
		{
			return;
		}

		if (other.tag.Equals("Player"))
		{
			if (!firstEnter)
			{
				firstEnter = true;
				InitalizeBossIntro ();
			}

			enterTime = Time.time; //reset last-time-in-collider time count
			shown = true;

			// Every new entry raises the in-bound events again, even while already shown.
			if (TransitionToBossMusic && OnBossInBoundMusic != null)
				OnBossInBoundMusic (myAISkyActor, DisplayName);

			if (OnBossInBound != null)
				OnBossInBound (myAISkyActor, DisplayName);
		}
	}

	void OnTriggerStay(Collider other)
	{
		if (other.tag.Equals("Player"))
		{
			enterTime = Time.time;
		}       
	}

	bool isSameHeight()
	{
		float heightDifference;
		Vector3 playerPosition = GameObject.FindGameObjectWithTag("Player").gameObject.transform.position;

		heightDifference = Mathf.Abs(playerPosition.y - transform.position.y);

		if (heightDifference < HeightDistanceTolerance)
			return true;
		else
			return false;
	}

	/// <summary>
	/// Each step checks its own preconditions, so this can run whether the intro never started, is
	/// mid-ramp or has finished.
	/// </summary>
	void CancelBossCamIntro ()
	{
		if (slowMoRoutineCache != null)
			StopCoroutine (slowMoRoutineCache);

		if (bossCam != null)
			bossCam.SetActive (false);

		if (GameView.Instance.LevelView != null && GameView.Instance.LevelView.Player0 != null)
			GameView.Instance.LevelView.Player0.myRigidbody.interpolation = RigidbodyInterpolation.None;

		if (origParent != null)
			vCam.CameraTransposerTarget.transform.SetParent (origParent);
		
		// Reset unconditionally, so cancelling in the middle of a ramp returns the game straight
		// to normal speed.
		Time.timeScale = 1f;
	}

	void InitalizeBossIntro()
	{
		if (bossCam == null)
			return;

		Cinemachine.CinemachineVirtualCamera vCam = bossCam.GetComponentInChildren<Cinemachine.CinemachineVirtualCamera>();

		// Unparenting lets LateUpdate place the target in world space without it being carried by
		// its former parent.
		origParent = vCam.CameraTransposerTarget.transform.parent;
		vCam.CameraTransposerTarget.transform.SetParent (null);
		targetLocked = true;

		if (slowMoRoutineCache != null)
			StopCoroutine (slowMoRoutineCache);
		
		slowMoRoutineCache = bossIntroRoutine ();
		StartCoroutine (slowMoRoutineCache);
	}

	IEnumerator bossIntroRoutine ()
	{

		// WaitForSeconds counts scaled time, so this delay also depends on Time.timeScale.
		yield return new WaitForSeconds (GameModeSettings.Current.TransitionDelay);

		if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
			GameView.Instance.LevelView.Player0.myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		else
			GameView.Instance.LevelView.PlayerCoop.myRigidbody.interpolation = RigidbodyInterpolation.Interpolate;
		
		bossCam.SetActive (true);
		// t advances by scaled deltaTime, so the ramp runs longer in real time as the scale drops;
		// with TargetTimeScale 0.2 and an eased value of 0.5, the scale is 0.6.
		for (float t = 0; t < GameModeSettings.Current.TransitionDurationIn; t += Time.deltaTime)
		{
			var v = Mathf.InverseLerp (0, GameModeSettings.Current.TransitionDurationIn, t);
			var d = GameModeSettings.Current.TransitionEasingIn.Evaluate (v);

			Time.timeScale = Mathf.Lerp (1f, GameModeSettings.Current.TargetTimeScale, d);

			yield return null;
		}
		// Snapped to the exact target because the last loop step can stop short of an eased value
		// of 1.
		Time.timeScale = GameModeSettings.Current.TargetTimeScale;
		// The hold is in scaled seconds: 1 second at a scale of 0.2 lasts about 5 real seconds.
		yield return new WaitForSeconds (GameModeSettings.Current.SlowMoDuration);
		bossCam.SetActive (false);

		for (float t = 0; t < GameModeSettings.Current.TransitionDurationOut; t += Time.deltaTime)
		{
			var v = Mathf.InverseLerp (0, GameModeSettings.Current.TransitionDurationOut, t);
			var d = GameModeSettings.Current.TransitionEasingOut.Evaluate (v);

			Time.timeScale = Mathf.Lerp (GameModeSettings.Current.TargetTimeScale, 1f, d);

			yield return null;
		}

		if (GameView.Instance.Style.CurrentPlayerStyle == PlayerStyleEnum.SINGLEPLAYER_DEFAULT)
			GameView.Instance.LevelView.Player0.myRigidbody.interpolation = RigidbodyInterpolation.None;
		else
			GameView.Instance.LevelView.PlayerCoop.myRigidbody.interpolation = RigidbodyInterpolation.None;
		
		vCam.CameraTransposerTarget.transform.SetParent (origParent);
		Time.timeScale = 1;

		// A null handle marks that no intro is running, so CancelBossCamIntro has nothing to stop.
		slowMoRoutineCache = null;
	}

	bool IsLevelViewOrPlayerNull ()
	{
		return GameView.Instance.LevelView == null || GameView.Instance.LevelView.Player0 == null;
	}
}
