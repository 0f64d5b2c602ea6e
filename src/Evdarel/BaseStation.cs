/*
 * Marks a spot that one co-op player can occupy at a time. RegisterPlayer first handles any
 * current occupant: on a working station it sends them back to their own EmptyStation. It then
 * subscribes the newcomer's input delegates to the virtual handlers below and calls AtStation, and
 * UnregisterPlayer reverses both. Occupation shows as a ring in the player's colour. Except on
 * EmptyStation instances, it also moves Tower between a free and an occupied position and spawns
 * particles.
 */
using UnityEngine;
using UnityEngine.UI;
using Evdarel.Utilities.Attributes;

namespace Evdarel {
  public class BaseStation : MonoBehaviour, ICoopStation {

    // properties
    public PlayerCoopView Owner { get; private set; }
    public CoopPlayer CurrentPlayer { get; private set; }
    public CoopPlayer LastPlayer { get; private set; }

    // vars
    public GameObject Tower;
    /// <summary>
    /// Added to Tower's authored local position to get its free position. For example, an authored
    /// (0, 0, 0) with an offset of (0, -5, 0) leaves the tower 5 units lower while nobody is here.
    /// </summary>
    public Vector3 TowerOffset;
    private Vector3 towerOccupiedPosition;
    private Vector3 towerFreePosition;

    [SerializeField]
    private string stationName;
    public string StationName { get { return stationName; } }

    [SerializeField]
    private GameObject visual;
    public GameObject Visual { get { return visual; } }

    [SerializeField]
    private Color gizmoColor;
    public Color GizmoColor { get { return gizmoColor; } }
    private Collider myCollider;

    [SerializeField]
    private SpriteRenderer myRing;
    public SpriteRenderer MyRing { get { return myRing; } }

    /// <summary>
    /// Set in Awake from the runtime type; it is true for EmptyStation instances, which skip every
    /// Tower move.
    /// </summary>
    private bool emptyStation = false;

    [SerializeField]
    private bool hasPath;
    public bool HasPath { get { return hasPath; } }

    [SerializeField]
    [ConditionalHide("hasPath", true)]
    private Transform pathHolder;
    public Transform PathHolder { get { return pathHolder; } }

    [Header("PFX")]
    public ParticleSpawner.ParticleType EnterPFX;
    public ParticleSpawner.ParticleType LeavePFX;
    public ParticleSpawner.ParticleType KickedOutPFX;

    // method
    public virtual void Awake() {
      myCollider = GetComponent<Collider>();
      myRing.enabled = false;

      emptyStation = this is EmptyStation;

      // Tower is authored in its occupied pose; that pose is recorded and the tower starts in the
      // free pose. Subclasses overriding Awake must call base.Awake so these positions exist.
      if (!emptyStation) {
        towerOccupiedPosition = Tower.transform.localPosition;
        towerFreePosition = towerOccupiedPosition + TowerOffset;
        Tower.transform.localPosition = towerFreePosition;
      }
    }

    private void OnDestroy() {
      // Unsubscribes the occupant's input and clears their station state, so their delegates stop
      // reaching this component once it is destroyed.
      if (CurrentPlayer != null) {
        UnregisterPlayer();
      }
    }

    public void Point(CoopPlayer player) {
      player.SetPointer(this);
      myRing.color = player.PlayerColor;
      myRing.enabled = true;
    }

    public void Unpoint(CoopPlayer player) {
      player.UnsetPointer();
      // While someone occupies the station, the ring stays visible and returns to the occupant's
      // colour instead of the pointing player's.
      if (CurrentPlayer == null) {
        myRing.enabled = false;
      } else {
        myRing.color = CurrentPlayer.PlayerColor;
      }
    }

    public float CalculateRotation(float horizontal, float vertical) {
      // Angle of the stick from straight up, in degrees, positive to the right: (0, 1) gives 0,
      // (1, 0) gives 90, (0, -1) gives 180 and (-1, 0) gives -90.
      return Mathf.Atan2(horizontal, vertical) * Mathf.Rad2Deg;
    }

    public virtual void OnDrawGizmos() {
      Gizmos.color = GizmoColor;
      Gizmos.DrawSphere(transform.position, 3f);
    }

    // Interactions
    public void RegisterStation(PlayerCoopView owner) {
      Owner = owner;
    }

    public virtual void RegisterPlayer(CoopPlayer p) {
      // The old occupant is unsubscribed before the newcomer is subscribed. On a working station
      // the old occupant is then registered at their own EmptyStation; on an EmptyStation they are
      // only unsubscribed.
      if (CurrentPlayer != null) {
        unregisterPlayerInput(CurrentPlayer);
        if (!emptyStation) {
          CurrentPlayer.MyEmptyStation.RegisterPlayer(CurrentPlayer);
        }
      }

      CurrentPlayer = p;
      registerPlayerInput(CurrentPlayer);

      myRing.enabled = true;
      myRing.color = CurrentPlayer.PlayerColor;

      CurrentPlayer.AtStation(this);

      if (!emptyStation) {
        Tower.transform.localPosition = towerOccupiedPosition;
      }

      if (!(this is EmptyStation)) {
        ParticleSpawner.Instance.RequestParticle(EnterPFX, transform.position + new Vector3(0, 10, 0), transform);
      }
    }

    /// <summary>
    /// Expects an occupant, since CurrentPlayer is dereferenced without a check. The delegates are
    /// removed before CurrentPlayer is cleared because they live on that player object.
    /// </summary>
    public virtual void UnregisterPlayer() {
      if (!(this is EmptyStation)) {
        ParticleSpawner.Instance.RequestParticle(LeavePFX, transform.position, transform);
      }

      unregisterPlayerInput(CurrentPlayer);
      CurrentPlayer.NotAtStation();
      CurrentPlayer = null;

      myRing.color = Color.white;
      myRing.enabled = false;

      if (!emptyStation) {
        Tower.transform.localPosition = towerFreePosition;
      }
    }

    /// <summary>
    /// Each += adds one more subscription, so this must stay paired with unregisterPlayerInput, or
    /// a handler fires once per extra subscription.
    /// </summary>
    private void registerPlayerInput(CoopPlayer p) {
      p.OnInterAction += OnInterAction;
      p.OnSubmitAction += OnSubmitAction;
      p.OnSubmitPressingAction += OnSubmitPressingAction;
      p.OnCancelAction += OnCancelAction;
      p.OnStick += OnStick;
    }

    private void unregisterPlayerInput(CoopPlayer p) {
      p.OnInterAction -= OnInterAction;
      p.OnSubmitAction -= OnSubmitAction;
      p.OnSubmitPressingAction -= OnSubmitPressingAction;
      p.OnCancelAction -= OnCancelAction;
      p.OnStick -= OnStick;
    }

    // Input callbacks
    public virtual void OnInterAction(bool pressed) {
      if (pressed) {
        bfLog("P" + CurrentPlayer.PlayerID + " is Interacting.");
      }
    }

    public virtual void OnSubmitAction(bool pressed) {
      if (pressed) {
        bfLog("P" + CurrentPlayer.PlayerID + " is Submitting.");
      }
    }

    public virtual void OnSubmitPressingAction(bool pressed) {
      if (pressed) {
        bfLog("P" + CurrentPlayer.PlayerID + " is Submitting.");
      }
    }

    public virtual void OnCancelAction(bool pressed) {
      if (pressed) {
        bfLog("P" + CurrentPlayer.PlayerID + " is Canceling.");
        
        // UnregisterPlayer nulls CurrentPlayer, so the player is kept here to send them home to
        // their EmptyStation afterwards.
        CoopPlayer cachePlayer = CurrentPlayer;
        UnregisterPlayer();
        cachePlayer.MyEmptyStation.RegisterPlayer(cachePlayer);
      }
    }

    public virtual void OnStick(Vector2 axis) {
      // A limit of 0.1 on the squared length means a stick length above about 0.32.
      if (axis.sqrMagnitude > 0.1f) {
        bfLog("P" + CurrentPlayer.PlayerID + " is using the Stick.");
      }
    }

    bool logging = false;
    void bfLog(string logstring) {
      if (!logging) {
        return;
      }
      Debug.Log(logstring);
    }
  }
}
