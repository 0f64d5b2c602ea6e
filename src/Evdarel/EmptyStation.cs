/*
 * The home seat of one player, held whenever they are not at a working station. Stick input
 * rotates and stretches an arrow and raycasts along it to point at another station. A press of
 * submit on a free target, or holding submit for TimeToKickout seconds on an occupied one, moves
 * the player there. The move unregisters the player here and flies the trail along the target's
 * path nodes or in a jump arc. Only then does it call the target's RegisterPlayer, which sends any
 * previous occupant to their own EmptyStation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel {
  public class EmptyStation : BaseStation {

    /// <summary>
    /// Layers hit by the arrow raycast; a station is selectable only if it has a collider on these
    /// layers.
    /// </summary>
    public LayerMask rayMask;

    public BaseStation SelectedStation { get { return selectedStation; } }

    // Arrow
    public Image MyArrow;
    private Image takeOverRing;
    private bool stationSelected = false;

    private float kickOutTimer = 0f;
    public float TimeToKickout = 1.0f;

    private BaseStation selectedStation;
    /// <summary>
    /// Holds the running move coroutine, which is stopped before a new one starts so two moves
    /// never drive the trail together.
    /// </summary>
    private IEnumerator getInRoutineCache = null;

    public TrailRenderer PlayerTrail;
    public Transform JumpOffPoint;
    public AnimationCurve JumpParabel;
    public AnimationCurve JumpEasing;

    [SerializeField]
    private float getInDuration = .5f;

    [SerializeField]
    private float maxJumpHeight;

    public override void Awake() {
      base.Awake();

      takeOverRing = MyArrow.transform.GetChild(0).gameObject.GetComponent<Image>();
      takeOverRing.fillAmount = 0;
    }

    public void SetColor(Color col) {
      MyArrow.color = col;
      PlayerTrail.startColor = col;
      PlayerTrail.endColor = col;
    }

    public override void OnInterAction(bool pressed) {
      if (pressed) {

      }
    }

    public override void OnSubmitAction(bool pressed) {
      if (GameView.Instance.Paused) {
        return;
      }

      if (pressed) {
        // Only a free target can be entered by a press. CurrentPointer is the station last pointed
        // at through checkStation.
        if (stationSelected && CurrentPlayer.CurrentPointer.CurrentPlayer == null) {
          GetInSelectedStation();
        }
      } else {
        kickOutTimer = 0;
        updateKickOutVisual();
      }
    }

    public override void OnSubmitPressingAction(bool pressing) {
      if (GameView.Instance.Paused) {
        return;
      }

      // Time accumulates only while the target is occupied. With TimeToKickout at 1, a half-second
      // hold fills the ring halfway. At 1 second the occupant's KickedOut effect plays and this
      // player takes the seat.
      if (pressing && stationSelected && CurrentPlayer.CurrentPointer.CurrentPlayer != null) {
        kickOutTimer += Time.deltaTime;
        updateKickOutVisual();
        if (kickOutTimer >= TimeToKickout) {
          ParticleSpawner.Instance.RequestParticle(CurrentPlayer.CurrentPointer.KickedOutPFX, CurrentPlayer.CurrentPointer.transform.position, CurrentPlayer.CurrentPointer.transform);
          GetInSelectedStation();
        }
      }
    }

    private void updateKickOutVisual() {
      if (!takeOverRing.enabled) {
        takeOverRing.enabled = true;
      }
      float ratio = Mathf.InverseLerp(0, TimeToKickout, kickOutTimer);
      takeOverRing.fillAmount = ratio;
    }

    private void GetInSelectedStation() {
      // Pointer and player are cached because UnregisterPlayer below clears CurrentPlayer and
      // unsubscribes this player's input.
      BaseStation stationCache = CurrentPlayer.CurrentPointer;
      CoopPlayer playerCache = CurrentPlayer;

      // make sure not to set new targeted station to this station
      kickOutTimer = 0f;
      stationSelected = false;

      // clear up
      UnregisterPlayer();
      ClearArrow();

      if (getInRoutineCache != null) { StopCoroutine(getInRoutineCache); }
      if (stationCache.HasPath) {
        getInRoutineCache = getInRoutinePath(stationCache, playerCache);
      } else {
        getInRoutineCache = getInRoutineJump(stationCache, playerCache);
      }
      StartCoroutine(getInRoutineCache);
    }

    private IEnumerator getInRoutinePath(BaseStation station, CoopPlayer currentPlayer) {
      var nodeCount = station.PathHolder.childCount;
      Transform[] nodes = new Transform[nodeCount];
      for (int i = 0; i < station.PathHolder.childCount; i++) {
        nodes[i] = station.PathHolder.GetChild(i);
      }

      // Each segment gets getInDuration divided by the node count; 0.5 seconds over 5 nodes gives
      // 4 segments of 0.1 seconds each.
      float partDuration = getInDuration / nodes.Length;

      PlayerTrail.gameObject.SetActive(true);
      for (int i = 0; i < nodes.Length-1; i++) {
        Vector3 partFrom = nodes[i].position;
        Vector3 partTo = nodes[i+1].position;

        for (float t = 0; t < partDuration; t += Time.deltaTime) {
          float ratio = Mathf.InverseLerp(0, partDuration, t);
          Vector3 currentPos = Vector3.Lerp(partFrom, partTo, ratio);
          PlayerTrail.transform.position = currentPos;
          yield return null;
        }
        PlayerTrail.transform.position = partTo;
        yield return null;
      }

      PlayerTrail.transform.position = nodes[nodes.Length-1].position;
      PlayerTrail.gameObject.SetActive(false);

      // The player is registered at the target only after the flight, so during it they belong to
      // no station.
      getInSelectedStation(station, currentPlayer);
    }

    private IEnumerator getInRoutineJump(BaseStation station, CoopPlayer currentPlayer) {
      Transform stationTransform = station.transform;
      Vector3 from = JumpOffPoint.position;
      Vector3 to = stationTransform.position;

      PlayerTrail.gameObject.SetActive(true);

      for (float t = 0; t < getInDuration; t += Time.deltaTime) {
        to = stationTransform.position;

        float ratio = Mathf.InverseLerp(0, getInDuration, t);
        float easingRatio = JumpEasing.Evaluate(ratio);
        Vector3 currentPos = Vector3.Lerp(from, to, easingRatio);
        // JumpEasing shapes horizontal progress while JumpParabel adds height. A curve value of 1
        // at mid-flight with maxJumpHeight 10 lifts the trail 10 units there. The target position
        // is re-read each frame, so a moving station is still met.
        currentPos.y += JumpParabel.Evaluate(ratio) * maxJumpHeight;
        PlayerTrail.transform.position = currentPos;
        yield return null;
      }

      PlayerTrail.transform.position = stationTransform.position;
      PlayerTrail.gameObject.SetActive(false);

      getInSelectedStation(station, currentPlayer);
    }

    private void getInSelectedStation(BaseStation station, CoopPlayer currentPlayer) {
      station.RegisterPlayer(currentPlayer);
    }

    private void ClearArrow() {
      MyArrow.enabled = false;
      MyRing.enabled = false;
      takeOverRing.enabled = false;
      takeOverRing.fillAmount = 0;
    }

    /// <summary>
    /// Left empty, so cancel at home does nothing instead of re-registering the player here.
    /// </summary>
    public override void OnCancelAction(bool pressed) {
      if (pressed) {

      }
    }

    public override void OnStick(Vector2 axis) {
      if (GameView.Instance.Paused) {
        return;
      }

      // The deadzone is 0.01 on the squared length, about 0.1 of stick length; below it the arrow
      // hides and shrinks to zero width.
      if (axis.sqrMagnitude > 0.01f) {
        if (!MyArrow.enabled) {
          MyArrow.enabled = true;
        }
        rotateArrow(axis);
        scaleArrow(axis);
        checkStation(axis);
      } else {
        if (MyArrow.enabled) {
          MyArrow.enabled = false;
        }
        // checkStation casts along the arrow's current right axis, so after the stick is released
        // the selection follows the arrow's last rotation.
        checkStation(new Vector3(0, 1, 0));
        scaleArrow(Vector3.zero);
      }
      base.OnStick(axis);
    }

    private void rotateArrow(Vector2 dir) {
      // The x axis is mirrored, and the heading's yaw plus 180 becomes the arrow's z rotation;
      // stick (0, 1) gives yaw 0 and z 180.
      dir.x = dir.x * -1;

      float offset = 180f;
      Vector3 forward = new Vector3(dir.x, 0, dir.y);
      Quaternion forwardLook = Quaternion.LookRotation(forward, Vector3.up);
      Vector3 arrowRot = MyArrow.transform.localRotation.eulerAngles;
      arrowRot.z = forwardLook.eulerAngles.y + offset;
      MyArrow.transform.localRotation = Quaternion.Euler(arrowRot);
    }

    private void scaleArrow(Vector2 dir) {
      // Arrow width follows stick length, capped at 1; a diagonal (0.8, 0.8) has length about 1.13
      // and gets width 1.
      float scale = Mathf.Clamp(dir.magnitude, 0, 1);
      Vector3 newScale = new Vector3(scale, 1, 1);
      MyArrow.transform.localScale = newScale;
    }

    private void checkStation(Vector2 dir) {
      dir.x = dir.x * -1;
      Vector3 forward = new Vector3(dir.x, 0, dir.y);

      RaycastHit hit;
      Physics.Raycast(transform.position, MyArrow.transform.right, out hit, 50, rayMask);
      Debug.DrawRay(transform.position, MyArrow.transform.right * 200, Color.yellow);

      if (hit.collider != null) {
        // The previous target is unpointed before the new one is pointed, so its ring no longer
        // shows this player's colour.
        if (selectedStation != null) {
          selectedStation.Unpoint(CurrentPlayer);
        }

        BaseStation st = hit.collider.gameObject.GetComponent<BaseStation>();

        if (st is EmptyStation) {
          selectedStation = null;
          stationSelected = false;
          return;
        }

        selectedStation = st;
        selectedStation.Point(CurrentPlayer);
        stationSelected = true;

      } else {
        if (selectedStation != null) {
          // make sure not to unpoint this base station from my own method on end of current player
          if (CurrentPlayer != null) {
            selectedStation.Unpoint(CurrentPlayer);
          }
          selectedStation = null;
        }
        
        stationSelected = false;
      }
    }
  }
}
