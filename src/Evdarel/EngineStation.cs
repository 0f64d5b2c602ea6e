/*
 * Turns an occupant's button mashing into the owner's speed. Each interact press raises a 0..1
 * value that decays every frame. In the LEVEL state, Update maps that value through EngineCurve,
 * scales it by Owner.Model.MaxSpeed and passes it to Owner.SetSpeed. It then refreshes the fill
 * bar, mash indicator, propellers and particles. Once the mapped value reaches linearBoostTrigger,
 * submit starts a boost that eases a speed multiplier up to boostFactor, holds it and eases it
 * back. RegisterStation must have run before LEVEL updates, since Owner is used unchecked.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel {
  public class EngineStation : BaseStation {

    public AnimationCurve EngineCurve;
    /// <summary>
    /// Absolute speed from the last sync, not the 0..1 value.
    /// </summary>
    public float CurrentSpeed { get { return newSpeed; } }

    private float currentLinearSpeed = 0f;
    public float CurrentLinearSpeed { get { return newLinearSpeed; } }

    public Image EngineFill;

    private GameObject engineCanvas;
    private Color originalFillColor;

    [SerializeField]
    private Color BoostColor;

    [SerializeField]
    private float linearBoostTrigger = 0.8f;
    /// <summary>
    /// The EngineCurve output; it stays unchanged while boosting, since syncing skips the curve
    /// then.
    /// </summary>
    private float newLinearSpeed;
    private float newSpeed;

    private bool allowBoost = false;
    private bool isBoosting = false;
    public bool IsBoosting { get { return isBoosting; } }

    [Header("Boost Config")]
    [SerializeField]
    private float boostFactor = 3f;
    private float currentBoostFactor = 1f;

    [SerializeField]
    private float boostTransitionDuration = 3f;

    [SerializeField]
    private float boostDuration = 3f;

    public GameObject BoostIndication;
    public GameObject AccelerateIndication;

    private IEnumerator boostRoutineCache;
    public AnimationCurve BoostTransitionEasing;

    public Transform[] Propeller;
    [SerializeField]
    private float propellerRotateFactor = .01f;

    public ParticleSystem[] EnginePfx;
    public ParticleSystem[] BoostPfx;

    private float maxEngineEmission = 4f;

    public float DeccelerationOverTime = 0.5f;
    public float AccelerationPerInteraction = 0.02f;

    public override void Awake() {
      originalFillColor = EngineFill.color;

      engineCanvas = EngineFill.transform.parent.gameObject;
      engineCanvas.SetActive(false);

      base.Awake();
    }

    private void Update() {
      // Decay is per second: with DeccelerationOverTime at 0.5, a full engine falls to zero in 2
      // seconds. The clamp also pulls back a value that mashing pushed just above 1.
      if (currentLinearSpeed > 0f) {
        currentLinearSpeed = Mathf.Clamp(currentLinearSpeed - (DeccelerationOverTime * Time.deltaTime), 0f, 1f);
      }
      if (GameView.Instance.CurrentState == GameModel.State.LEVEL) {
        syncSpeedWithOwner();
        checkForBoost();
        updateMasherButtonPosition();
        updatePropeller();
      }
    }

    private void updateMasherButtonPosition() {
      Vector3 pos = AccelerateIndication.transform.localPosition;
      // Maps the 0..1 value to a local height from -50 to 50.
      pos.y = (currentLinearSpeed * 100) - 50f;
      AccelerateIndication.transform.localPosition = pos;
    }

    private void updatePropeller() {
      foreach (var p in Propeller) {
        // Rotation is a fixed angle per frame; for example, linear speed 0.5 times factor 0.01
        // gives 0.005 degrees each frame.
        p.Rotate(0f, 0f, CurrentLinearSpeed * propellerRotateFactor);
      }
      foreach (var p in EnginePfx) {
        var em = p.emission;
        em.rateOverTime = maxEngineEmission * CurrentLinearSpeed;
      }
    }

    private void syncSpeedWithOwner() {
      if (!isBoosting) {
        newLinearSpeed = EngineCurve.Evaluate(currentLinearSpeed);
        newSpeed = newLinearSpeed * Owner.Model.MaxSpeed;
        EngineFill.fillAmount = newLinearSpeed;
        Owner.SetSpeed(newSpeed);
      } else {
        // While boosting, the curve is bypassed: a MaxSpeed of 20 with a factor of 3 gives 60 at
        // the peak.
        newSpeed = 1f * Owner.Model.MaxSpeed * currentBoostFactor;
        EngineFill.fillAmount = 1f;
        Owner.SetSpeed(newSpeed);
      }
    }

    private void checkForBoost() {
      // Recomputed every LEVEL frame. During a boost, newLinearSpeed is frozen, and the isBoosting
      // check in OnSubmitAction blocks a second boost.
      if (newLinearSpeed >= linearBoostTrigger) {
        allowBoost = true;
        EngineFill.color = BoostColor;
      } else {
        allowBoost = false;
        EngineFill.color = originalFillColor;
      }
      BoostIndication.SetActive(allowBoost);
    }

    public override void OnInterAction(bool pressed) {
      if (GameView.Instance.Paused) {
        return;
      }

      if (pressed) {
        if (currentLinearSpeed < 1f) {
          // At 0.02 per press, 50 presses lift a still engine to 1 if no decay intervened.
          currentLinearSpeed += AccelerationPerInteraction;
        }
      }
      base.OnInterAction(pressed);
    }

    public override void OnSubmitAction(bool pressed) {
      if (GameView.Instance.Paused) {
        return;
      }

      if (allowBoost) {
        if (pressed && !isBoosting) {
          currentLinearSpeed = linearBoostTrigger;
          boost();
        }
      }
      base.OnSubmitAction(pressed);
    }

    public override void RegisterPlayer(CoopPlayer p) {
      base.RegisterPlayer(p);
      // Both button prompts are set to the occupant's player id, and the engine canvas shows only
      // while someone is here.
      AccelerateIndication.GetComponent<VisualButtonDisplay>().SetPlayerID(p.PlayerID);
      BoostIndication.GetComponent<VisualButtonDisplay>().SetPlayerID(p.PlayerID);
      engineCanvas.SetActive(true);
    }

    public override void UnregisterPlayer() {
      base.UnregisterPlayer();
      // Only the display is reset; the raw value keeps decaying and, in LEVEL, keeps setting the
      // owner's speed.
      engineCanvas.SetActive(false);
      EngineFill.fillAmount = 0f;
    }

    private void boost() {
      if (boostRoutineCache != null) {
        StopCoroutine(boostRoutineCache);
        boostRoutineCache = null;
      }
      allowBoost = false;
      isBoosting = true;

      boostRoutineCache = BoostRoutine();
      StartCoroutine(boostRoutineCache);

      foreach (var p in BoostPfx) {
        p.gameObject.SetActive(true);
      }
      foreach (var p in EnginePfx) {
        p.gameObject.SetActive(false);
      }
    }

    /// <summary>
    /// Runs in three phases: ease up over boostTransitionDuration, hold for boostDuration, then
    /// ease down again. With all three durations at 3 seconds, a boost lasts about 9 seconds.
    /// </summary>
    private IEnumerator BoostRoutine() {
      for (float t = 0; t < boostTransitionDuration; t += Time.deltaTime) {
        float ratio = Mathf.InverseLerp(0, boostTransitionDuration, t);
        float easingRatio = BoostTransitionEasing.Evaluate(ratio);
        currentBoostFactor = Mathf.Lerp(1f, boostFactor, easingRatio);
        yield return null;
      }
      currentBoostFactor = boostFactor;

      yield return new WaitForSeconds(boostDuration);

      for (float t = 0; t < boostTransitionDuration; t += Time.deltaTime) {
        float ratio = Mathf.InverseLerp(0, boostTransitionDuration, t);
        float easingRatio = BoostTransitionEasing.Evaluate(ratio);
        currentBoostFactor = Mathf.Lerp(boostFactor, 1f, easingRatio);
        yield return null;
      }
      currentBoostFactor = 1f;
      // Control returns to mashing at linearBoostTrigger, and the normal engine particles replace
      // the boost ones.
      currentLinearSpeed = linearBoostTrigger;
      isBoosting = false;

      foreach (var p in BoostPfx) {
        p.gameObject.SetActive(false);
      }
      foreach (var p in EnginePfx) {
        p.gameObject.SetActive(true);
      }
    }
  }
}
