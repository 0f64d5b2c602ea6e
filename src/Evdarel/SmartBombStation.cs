/*
 * Runs a co-op station where a registered player picks one smart bomb from a list of buttons and
 * fires it for oil. RegisterPlayer rebuilds one button per SmartBombs entry, and OnStick moves
 * currentBombIndex. updateSelection maps that index to both the highlighted button and
 * currentSelectedSmartBomb, so button order must match array order. OnSubmitAction pays the price,
 * mounts the bomb's weapon, starts the rotator and holds the trigger. Update counts unpaused time,
 * then releases the trigger and hides the rotator once the bomb's Duration has passed;
 * smartBombSet blocks another bomb until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Evdarel {
  public class SmartBombStation : BaseStation {

    public SmartBombType[] SmartBombs;
    /// <summary>
    /// Key is the mesh instance and Value is the view instance carrying IWeaponView. Both are
    /// destroyed when another weapon is set.
    /// </summary>
    private KeyValuePair<Transform, Transform> currentWeapon;
    private string currentWeaponID;


    private IWeaponView _weapon;
    public IWeaponView WeaponView {
      get {
        return _weapon;
      }
    }

    private Canvas smartBombCanvas;

    public GameObject SmartBombButton;
    public RectTransform ButtonContainer;

    SmartBombType currentSelectedSmartBomb;


    public GameObject SmartBombRotator;
    /// <summary>
    /// Seconds the active bomb has been firing, accumulated only in unpaused frames.
    /// </summary>
    private float currentSmartBombTime;
    private RotateMeByAxis rotationAxis;

    /// <summary>
    /// True from a successful submit until Update ends the bomb. While it is true, submits are
    /// ignored.
    /// </summary>
    private bool smartBombSet = false;

    public override void Awake() {

      selected = new ColorBlock();
      selected.normalColor = Color.white;
      selected.highlightedColor = Color.white;
      selected.pressedColor = Color.grey;
      selected.disabledColor = new Color(50, 50, 50, 0.5f);

      unselected = new ColorBlock();
      unselected.normalColor = new Color(255, 255, 255, 0);
      unselected.highlightedColor = Color.white;
      unselected.pressedColor = Color.grey;
      unselected.disabledColor = new Color(50, 50, 50, 0.5f);

      base.Awake();
      smartBombCanvas = GetComponentInChildren<Canvas>();
      // SmartBombRotator must carry a RotateMeByAxis, which OnSubmitAction resets for each bomb.
      rotationAxis = SmartBombRotator.GetComponent<RotateMeByAxis>();
    }

    private int currentBombIndex = 0;
    private ColorBlock selected;
    private ColorBlock unselected;

    public override void RegisterPlayer(CoopPlayer p) {
      smartBombCanvas.enabled = true;
      // Selection resets to the first bomb on every registration. This first updateSelection runs
      // against the previous button set, and spawnPossibleSmartBombs repeats it on the new one.
      currentBombIndex = 0;
      updateSelection();
      spawnPossibleSmartBombs();
      base.RegisterPlayer(p);
    }



    /// <summary>
    /// Expects each button to have the highlight Image at child(0).child(0). An index can point
    /// past SmartBombs if the container holds more children than bombs.
    /// </summary>
    private void updateSelection() {
      for (int i = 0; i < ButtonContainer.childCount; i++) {
        if (i == currentBombIndex) {
          ButtonContainer.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().color = Color.white;
          currentSelectedSmartBomb = SmartBombs[i];
        } else {
          ButtonContainer.GetChild(i).GetChild(0).GetChild(0).GetComponent<Image>().color = new Color(0, 0, 0, 0);
        }
      }
    }

    public override void UnregisterPlayer() {
      // Only the canvas is hidden; a bomb already firing keeps running until Update ends it.
      smartBombCanvas.enabled = false;
      base.UnregisterPlayer();
    }

    /// <summary>
    /// Old buttons are detached from the container before their deferred Destroy, so only the
    /// new set remains as children.
    /// </summary>
    private void spawnPossibleSmartBombs() {
      clearButtons();

      for (int i = 0; i < SmartBombs.Length; i++) {
        spawnButton(SmartBombs[i]);
      }

      updateSelection();
    }

    private void lateSelection(GameObject go) {
      StartCoroutine(lateSelectionRoutine(go));
    }

    private IEnumerator lateSelectionRoutine(GameObject gameObject) {
      yield return new WaitForEndOfFrame();
      EventSystem.current.SetSelectedGameObject(gameObject);
    }

    private void clearButtons() {
      int childs = ButtonContainer.childCount;
      for (int i = childs - 1; i >= 0; i--) {
        Transform child = ButtonContainer.GetChild(i);
        child.SetParent(null);
        GameObject.Destroy(child.gameObject);
      }
    }

    private void spawnButton(SmartBombType smt) {
      var go = Instantiate(SmartBombButton);

      go.transform.SetParent(ButtonContainer);
      go.transform.localScale = Vector3.one;
      go.transform.localPosition = Vector3.zero;
      go.transform.localRotation = Quaternion.identity;

      // The name label is the localized text for the item's model name, and the price label shows
      // the integer Price. The button prefab's child(0) must hold the name at index 1 and the
      // price at index 2.
      string toSearch = GameView.Instance.Inventory.GetItemByID(smt.WeaponID).model.name;
      go.transform.GetChild(0).GetChild(1).gameObject.GetComponent<Text>().text = GameView.Instance.LanguageManager.Get(toSearch);
      go.transform.GetChild(0).GetChild(2).gameObject.GetComponent<Text>().text = smt.Price.ToString();
    }

    public override void OnInterAction(bool pressed) {
    }
    private void Update() {
      if (GameView.Instance.Paused) {
        return;
      }

      if (smartBombSet) {
        currentSmartBombTime += Time.deltaTime;
        // A null selection also ends the bomb immediately, so the trigger is released instead of
        // staying held.
        if (currentSelectedSmartBomb == null || currentSmartBombTime >= currentSelectedSmartBomb.Duration) {
          SmartBombRotator.SetActive(false);
          currentSmartBombTime = 0;
          smartBombSet = false;
          _weapon.ShootTrigger(false, 1);
        }
      }
    }

    public override void OnSubmitAction(bool pressed) {
      if (GameView.Instance.Paused) {
        return;
      }
      if (pressed && currentSelectedSmartBomb != null && !smartBombSet) {
        float oil = GameView.Instance.GameStatusManager.Model.CurrentOil;
        // Price is checked before anything changes, so a failed purchase leaves the weapon, timer
        // and oil as they were.
        if (currentSelectedSmartBomb.Price > oil) {
          return;
        }
        SetWeapon(currentSelectedSmartBomb);
        currentSmartBombTime = 0;
        SmartBombRotator.SetActive(true);
        smartBombSet = true;
        rotationAxis.ResetAxis(0, currentSelectedSmartBomb.RotatorSpeed, 0);

        _weapon.ShootTrigger(true, 1);

        float newOil = GameView.Instance.GameStatusManager.Model.CurrentOil;
        // Oil is read again and the result floored: 57.6 oil and price 20 leave 37.
        GameView.Instance.GameStatusManager.Model.SetCurrentOil(Mathf.FloorToInt(newOil - currentSelectedSmartBomb.Price));
        // The base cancel handler runs after every successful launch.
        base.OnCancelAction(pressed);
      }
    }

    private bool stickMoved = false;
    public override void OnStick(Vector2 axis) {

      // The 0.2 dead zone and the stickMoved latch give one step per tilt. The index changes once
      // and not again until the stick returns inside the dead zone.
      if (Mathf.Abs(axis.y) > 0.2f) {
        if (stickMoved) {
          return;
        }

        if (axis.y < 0) {
          // Negative y moves to the next button. The increment happens before the clamp: with 3
          // buttons at index 2, ++ gives 3 and the clamp returns 2.
          currentBombIndex = Mathf.Clamp(++currentBombIndex, 0, ButtonContainer.transform.childCount - 1);
        }
        if (axis.y > 0) {
          currentBombIndex = Mathf.Clamp(--currentBombIndex, 0, ButtonContainer.transform.childCount - 1);
        }
        updateSelection();
        stickMoved = true;
      } else {
        stickMoved = false;
      }
    }

    public void SetWeapon(int poolIndex) {
      SetWeapon(SmartBombs[poolIndex].WeaponID, SmartBombs[poolIndex].WeaponMount, SmartBombs[poolIndex].WeaponScale);

    }

    public void SetWeapon(SmartBombType wpn) {
      SetWeapon(wpn.WeaponID, wpn.WeaponMount, wpn.WeaponScale);
    }

    /// <summary>
    /// The previous mesh and view are destroyed first, so passing "NONE" leaves the station with no
    /// weapon mounted.
    /// </summary>
    public void SetWeapon(string id, Transform weaponMount, float weaponScale) {
      if (currentWeapon.Key != null) {
        Destroy(currentWeapon.Key.gameObject);
        Destroy(currentWeapon.Value.gameObject);
      }

      currentWeaponID = id;
      if (id == "NONE") {
        return;
      }

      InstantiateWeapon(id, weaponMount, weaponScale);
    }

    void InstantiateWeapon(string id, Transform weaponMount, float weaponScale) {
      currentWeapon = SetupWeapon(id, weaponMount, weaponMount, WeaponModel.WeaponSlot.PRIMARY, weaponScale);
    }
    /// <summary>
    /// The view's IWeaponView is set up in the given slot with the mesh transform and given the
    /// station's Owner. It becomes _weapon, which OnSubmitAction and Update fire and release.
    /// </summary>
    private KeyValuePair<Transform, Transform> SetupWeapon(string id, Transform meshParent, Transform weaponParent, WeaponModel.WeaponSlot slot, float weaponScale) {
      KeyValuePair<Transform, Transform> b = SetupPlanePart(id, meshParent, weaponParent, weaponScale);

      _weapon = b.Value.gameObject.GetComponent<IWeaponView>();
      _weapon.Setup(slot, b.Key);
      _weapon.SetOwner(Owner);
      return b;
    }

    /// <summary>
    /// The mesh comes from the item's model gamePrefab and the view from item.prefab, and the view
    /// is moved to the mesh parent's world position. If the item or its model is missing, both
    /// transforms in the pair are null.
    /// </summary>
    private KeyValuePair<Transform, Transform> SetupPlanePart(string id, Transform meshParent, Transform viewParent, float weaponScale) {

      var item = GetItem(id);
      Transform t1 = null;
      Transform t2 = null;
      if (item != null && item.model != null) {
        t1 = AddPrefab(item.model.gamePrefab, meshParent, weaponScale);
        t2 = AddPrefab(item.prefab, viewParent, weaponScale);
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

    private Transform AddPrefab(Transform prefab, Transform parent, float weaponScale) {
      Transform t = Instantiate(prefab, parent.transform.position, parent.rotation);
      SetParent(t, parent, weaponScale);
      return t;
    }

    private void SetParent(Transform child, Transform parent, float weaponScale) {
      child.SetParent(parent);
      child.localPosition = Vector3.zero;
      child.localRotation = Quaternion.identity;
      // The scale is uniform and local, so it multiplies with the mount's own scale.
      child.localScale = new Vector3(weaponScale, weaponScale, weaponScale);
    }
  }

  /// <summary>
  /// Inspector-set description of one bomb: the inventory weapon to mount, its mount and scale, its
  /// oil Price, the seconds it fires (Duration) and the Y-axis speed given to the rotator.
  /// </summary>
  [Serializable]
  public class SmartBombType {
    public string WeaponID;
    public Transform WeaponMount;
    public float WeaponScale;
    public int Price;
    public float Duration;
    public float RotatorSpeed;
  }

}
