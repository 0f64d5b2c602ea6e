/*
 * Runs a turret station whose weapon upgrades as stars are collected. Levels lists, in order, each
 * level's weapon and how many stars lead to the next level. CollectStar counts a star on the
 * current level and, once that level is full, advances and re-equips, while updateStarUI redraws
 * the star row. Stick input turns the weapon within maxAimingAngel and copies its rotation onto
 * WeaponParent. Start must build the star row before the first weapon setup, because that setup
 * redraws the stars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Evdarel {
  public class TurretStation : BaseStation {

    private IWeaponView _weapon;
    public IWeaponView WeaponView {
      get {
        return _weapon;
      }
    }
    /// <summary>
    /// Local Z distance ahead of the weapon at which the crosshair sits.
    /// </summary>
    public float CrosshairDistance = 10f;

    Vector3 aimDir;

    public GameObject Crosshair;
    public string WeaponID;
    private KeyValuePair<Transform, Transform> currentWeapon;
    public Transform WeaponParent;
    [SerializeField]
    float maxAimingAngel = 60;
    [SerializeField]
    Canvas angelCanvas;

    public GameObject StarPrefab;
    public Transform StarContainer;
    int currentTurretLevel = 0;

    public TurretLevel[] Levels;

    /// <summary>
    /// The largest AmountOfStarsForNextLevel across Levels. The star row gets this many children so
    /// every level fits.
    /// </summary>
    int longestLevel = 0;
    [SerializeField]
    float WeaponScale = 3;

    public override void Awake() {
      base.Awake();
    }

    void Start() {
      setUpStarContainer();

      setUpWeapon();
      Crosshair.transform.localScale = Vector3.one / WeaponScale;
    }

    private void setUpStarContainer() {
      foreach (var entry in Levels) {
        if (entry.AmountOfStarsForNextLevel >= longestLevel) {
          longestLevel = entry.AmountOfStarsForNextLevel;
        }
      }

      for (int i = 0; i < longestLevel; i++) {
        GameObject star = Instantiate(StarPrefab, Vector3.zero, Quaternion.identity);
        star.transform.SetParent(StarContainer);
        star.transform.localPosition = Vector3.zero;
        star.transform.localScale = Vector3.one;
        star.transform.localRotation = Quaternion.identity;
      }
    }

    public override void OnInterAction(bool pressed) {
      if (GameView.Instance.Paused) {
        return;
      }

      _weapon.ShootTrigger(pressed, 1);
    }

    public override void OnSubmitAction(bool pressed) {
    }

    private void setUpWeapon() {
      if (WeaponID != string.Empty) {
        SetWeapon(WeaponID);
        updateStarUI();
      }
    }

    public void CollectStar() {
      TurretLevel lvl = Levels[currentTurretLevel];
      lvl.StarFound();

      // On the last level the index stays where it is, so a full last level re-equips the same
      // weapon.
      if (lvl.AllStarsFound) {
        // update turret
        if (currentTurretLevel < Levels.Length - 1) {
          currentTurretLevel++;
        }

        if (currentTurretLevel < Levels.Length) {
          setUpWeapon();
        }
      }
      updateStarUI();
    }


    private void updateStarUI() {
      clearStarContainer();

      // Guards against an index past the end of Levels; CollectStar keeps the index below
      // Levels.Length.
      if (currentTurretLevel > Levels.Length - 1) {
        return;
      }

      TurretLevel lvl = Levels[currentTurretLevel];

      // A star's child(1) is its filled mark. Example: a level needing 5 with 2 found shows stars
      // 0–1 filled and 2–4 empty, and clearStarContainer leaves any extra stars hidden.
      for (int i = 0; i < lvl.FoundStars; i++) {
        StarContainer.GetChild(i).GetChild(1).gameObject.SetActive(true);
        StarContainer.GetChild(i).gameObject.SetActive(true);
      }

      for (int i = lvl.FoundStars; i < lvl.AmountOfStarsForNextLevel; i++) {
        StarContainer.GetChild(i).GetChild(1).gameObject.SetActive(false);
        StarContainer.GetChild(i).gameObject.SetActive(true);
      }
    }

    private void clearStarContainer() {
      for (int i = 0; i < StarContainer.childCount; i++) {
        StarContainer.GetChild(i).GetChild(1).gameObject.SetActive(false);
        StarContainer.GetChild(i).gameObject.SetActive(false);
      }
    }

    public void SetWeapon(string id) {
      if (currentWeapon.Key != null) {
        // The crosshair lives under the current weapon instance, so it is detached first or it
        // would be destroyed with it.
        Crosshair.transform.SetParent(null);
        Destroy(currentWeapon.Key.gameObject);
        Destroy(currentWeapon.Value.gameObject);
      }
      // The weapon built comes from the current level's WeaponID, not from id. id is only compared
      // with "NONE", which leaves the station without a weapon.
      WeaponID = Levels[currentTurretLevel].WeaponID;
      if (id == "NONE") {
        return;
      }

      InstantiateWeapon();
    }

    void InstantiateWeapon() {
      currentWeapon = SetupWeapon(WeaponID, WeaponParent, transform, WeaponModel.WeaponSlot.PRIMARY);
    }

    private KeyValuePair<Transform, Transform> SetupWeapon(string id, Transform meshParent, Transform weaponParent, WeaponModel.WeaponSlot slot) {


      KeyValuePair<Transform, Transform> b = SetupPlanePart(id, meshParent, weaponParent);

      _weapon = b.Value.gameObject.GetComponent<IWeaponView>();
      _weapon.Setup(slot, b.Key);
      _weapon.SetOwner(Owner);
      // The weapon is also told which station it belongs to.
      _weapon.SetStationOwner(this);
      return b;
    }

    private KeyValuePair<Transform, Transform> SetupPlanePart(string id, Transform meshParent, Transform viewParent) {

      var item = GetItem(id);
      Transform t1 = null;
      Transform t2 = null;
      if (item != null && item.model != null) {
        t1 = AddPrefab(item.model.gamePrefab, meshParent);
        t2 = AddPrefab(item.prefab, viewParent);
        t2.transform.position = meshParent.transform.position;
      }

      return new KeyValuePair<Transform, Transform>(t1, t2);
    }

    private Evdarel.Items.RepositoryItem GetItem(string id) {
      var item = GameView.Instance.Inventory.GetItemByID(id);
      if (item == null) {
        Debug.LogError("Could not find Item with ID: " + id);
      }
      return item;
    }

    private Transform AddPrefab(Transform prefab, Transform parent) {
      Transform t = Instantiate(prefab, parent.transform.position, parent.rotation);
      // Each call reparents the crosshair onto the new instance. SetupPlanePart calls this for the
      // mesh and then the view, so the crosshair ends up on the view, CrosshairDistance ahead of
      // it.
      Crosshair.transform.SetParent(t);
      Crosshair.transform.localPosition = new Vector3(0, 0, CrosshairDistance);
      SetParent(t, parent);
      return t;
    }

    private void SetParent(Transform child, Transform parent) {
      child.SetParent(parent);
      child.localPosition = Vector3.zero;
      child.localRotation = Quaternion.identity;
      child.localScale = new Vector3(WeaponScale, WeaponScale, WeaponScale);
      // The inverse scale cancels the weapon's uniform WeaponScale: with a scale of 3 the
      // crosshair gets 1/3 locally and keeps its size.
      Crosshair.transform.localScale = Vector3.one / WeaponScale;
    }

    public override void OnStick(Vector2 axis) {
      if (GameView.Instance.Paused) {
        return;
      }

      base.OnStick(axis);
      // Input with a squared length of 0.1 or less leaves the aim unchanged. The angle from
      // CalculateRotation is shifted by -90 degrees about Y before RotateWeapon, which gets
      // maxAimingAngel as its limit.
      if (axis.sqrMagnitude > 0.1f) {
        Vector3 direction = new Vector3(0, CalculateRotation(axis.x, axis.y) - 90, 0);
        _weapon.RotateWeapon(Quaternion.Euler(direction), maxAimingAngel);
        WeaponParent.transform.rotation = _weapon.Transform.rotation;
      }
    }

    public override void RegisterPlayer(CoopPlayer p) {
      Crosshair.SetActive(true);
      angelCanvas.enabled = true;
      base.RegisterPlayer(p);
    }

    public override void UnregisterPlayer() {
      Crosshair.SetActive(false);
      angelCanvas.enabled = false;
      base.UnregisterPlayer();
    }
  }

  /// <summary>
  /// FoundStars counts stars for this level only and is clamped to AmountOfStarsForNextLevel. With
  /// 3 needed, a fourth StarFound stays at 3 and AllStarsFound stays true. A level needing 0
  /// reports all found at once.
  /// </summary>
  [System.Serializable]
  public class TurretLevel {
    public string WeaponID;
    public int AmountOfStarsForNextLevel;

    public int FoundStars {
      get; private set;
    }
    public bool AllStarsFound {
      get {
        return FoundStars >= AmountOfStarsForNextLevel;
      }
    }

    public void StarFound() {
      FoundStars = Mathf.Clamp(FoundStars + 1, 0, AmountOfStarsForNextLevel);
    }

  }
}
