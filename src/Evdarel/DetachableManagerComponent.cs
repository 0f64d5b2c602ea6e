/*
 * A MonoBehaviour that manages detachable parts and sets itself up on Start with the nearest
 * ISkyActorView in its parents. It scans the owner's hierarchy for marker names, instantiates the
 * detachable prefab under each and builds weapons on the weapon mounts. It subscribes to each
 * part's detach event so it can re-raise it through its own OnDetach and, if configured, destroy
 * the owner. An action handed to CoroutineUtils then sets up the DetachableWeapon and
 * AIWeaponController components below this object. The shield and reflector armor has diminishing
 * returns and is refreshed after Setup and after each UnregisterDetachable.
 */
using System;
using System.Collections.Generic;
using Actors.ActionAI.Core;
using ActionAI.Core.AIControllers;
using JetBrains.Annotations;
using UnityEngine;
using Evdarel.Utilities;
using Evdarel.Items;

namespace Evdarel {
  [Serializable]
  public class DetachableManagerComponent : MonoBehaviour, IDetachableManager {
    /// <summary>
    /// Number of shields and reflectors after Setup; while it is zero, ChangeArmor only removes the
    /// bonus.
    /// </summary>
    int baseNumberOfShields;
    List<Detachable> shieldsAndReflectors = new List<Detachable>();
    List<Detachable> tanks = new List<Detachable>();
    List<Detachable> weapons = new List<Detachable>();
    ISkyActorView owner;
    /// <summary>
    /// Fetched once in Setup so that every SetupDetachable call uses the same prefab.
    /// </summary>
    GameObject _detachablePrefab;
    public string weaponID;

    string _armorString = "DetachArmor";

    /// <summary>
    /// When set, any part that detaches destroys the owner's whole GameObject.
    /// </summary>
    [SerializeField] bool _destroyOnwerOnDetach;
    /// <summary>
    /// Raised once per part, with this manager as the sender and the detached part in the args.
    /// </summary>
    public event EventHandler<EventArgs<Detachable>> OnDetach;

    public bool HasShield() {
      return false;
    }

    [UsedImplicitly]
    void Start() {
      // GetComponentInParent also checks this GameObject itself, so the owner may sit on the same
      // object.
      Setup(GetComponentInParent<ISkyActorView>());
    }

    public void Setup(ISkyActorView owner) {
      this.owner = owner;
      var allChilds = owner.myTransform.GetComponentsInChildren<Transform>();
      _detachablePrefab = Actors.ActionAI.Core.AISettings.Instance.DetachablePrefab;
      for (var i = 0; i < allChilds.Length; i++) {
        if (allChilds[i].name.Contains("DM_ME_SH")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.SHIELD);
        } else if (allChilds[i].name.Contains("DM_ME_RE")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.REFLECTOR);
        } else if (allChilds[i].name.Contains("DM_ME_TA")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.TANK);
        } else if (allChilds[i].name.Contains("DM_ME_WM")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.WEAPON);
        } else if (allChilds[i].name.Contains("DM_ME_SWM")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.SPECIALWEAPON);
        } else if (allChilds[i].name.Contains("SHORT_DM_ME")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.SHORT_MOUNT);
        }
      }
      // CoroutineUtils.TriggerAction decides when the lambda runs. The lambda only searches below
      // this component's GameObject, so it reaches the weapon prefabs built above only if they lie
      // beneath it.
      StartCoroutine(CoroutineUtils.TriggerAction(() => {
        foreach (DetachableWeapon detachableWeapon in GetComponentsInChildren<DetachableWeapon>()) {
          detachableWeapon.Setup();
        }

        foreach (AIWeaponController aiWeaponController in GetComponentsInChildren<AIWeaponController>()) {
          aiWeaponController.SetupDetachableWeapon();
        }
      }));

      baseNumberOfShields = shieldsAndReflectors.Count;
      ChangeArmor();
    }

    /// <summary>
    /// Detached is subscribed before the type switch, so a part whose type has no case is still
    /// listened to even though it is not filed in any list.
    /// </summary>
    void SetupDetachable(Transform newParent, Detachable.DetachableTypes detachType) {
      if (_detachablePrefab != null) {
        var tmp = GameObject.Instantiate(_detachablePrefab, newParent.position, newParent.rotation);
        SetParent(tmp.transform, newParent);
        var detachScript = tmp.GetComponent<Detachable>();
        if (detachScript != null) {
          detachScript.Setup(this, detachType, owner);
          detachScript.OnDetach += Detached;
          switch (detachType) {
            case Detachable.DetachableTypes.SHIELD:
              shieldsAndReflectors.Add(detachScript);
              break;
            case Detachable.DetachableTypes.REFLECTOR:
              shieldsAndReflectors.Add(detachScript);
              break;
            case Detachable.DetachableTypes.TANK:
              tanks.Add(detachScript);
              break;
            case Detachable.DetachableTypes.WEAPON:
              weapons.Add(detachScript);
              SetupWeapon(detachScript);
              break;
            case Detachable.DetachableTypes.SHORT_MOUNT:
              weapons.Add(detachScript);
              SetupWeaponShortMount(detachScript);
              break;
            case Detachable.DetachableTypes.SPECIALWEAPON:
              weapons.Add(detachScript);
              SetupSpecialWeapon(detachScript);
              break;
            default:
              Debug.LogError("Wanted to Instantiate Detachable but type '" + detachType + "' can't be instantiated. On: " +
                newParent);
              break;
          }
        } else
          Debug.LogError("Wanted to get Detachable on '" + tmp + "' but there is none.");
      } else
        Debug.LogError("Wanted to load 'Detachable' from Resources but couldn't find it!");
    }

    /// <summary>
    /// Unity defers Destroy to the end of the frame, so OnDetach listeners still see a live owner.
    /// Unsubscribing afterwards means each part is forwarded at most once.
    /// </summary>
    void Detached(object sender, EventArgs<Detachable> e) {
      if (_destroyOnwerOnDetach) {
        DestroyOwner();
      }

      OnDetach?.Invoke(this, e);
      e.Value.OnDetach -= Detached;
    }

    /// <summary>
    /// Returns early when Setup has not set an owner yet.
    /// </summary>
    void DestroyOwner() {
      if (owner == null) {
        return;
      }

      Destroy(owner.myTransform.gameObject);
    }

    /// <summary>
    /// Removes the part from the list for its type and refreshes armor; boss cores have no list
    /// here and reach the error log.
    /// </summary>
    public void UnregisterDetachable(Detachable oldDetach) {
      switch (oldDetach.DetachableType) {
        case Detachable.DetachableTypes.SHIELD:
          shieldsAndReflectors.Remove(oldDetach);
          break;
        case Detachable.DetachableTypes.REFLECTOR:
          shieldsAndReflectors.Remove(oldDetach);
          break;
        case Detachable.DetachableTypes.TANK:
          tanks.Remove(oldDetach);
          break;
        case Detachable.DetachableTypes.WEAPON:
        case Detachable.DetachableTypes.SPECIALWEAPON:
        case Detachable.DetachableTypes.SHORT_MOUNT:
          weapons.Remove(oldDetach);
          break;
        default:
          Debug.LogError("Wanted to unregister Detachable but type '" + oldDetach.DetachableType + "' has no List. On: " +
            oldDetach.transform);
          break;
      }

      ChangeArmor();
    }

    /// <summary>
    /// Each shield or reflector blocks a ShieldValue fraction of what the earlier ones let through.
    /// With ShieldValue 0.3, one part gives 30, two give 100 * (1 - 0.7^2) = 51 and none give 0.
    /// The result depends only on how many parts remain, not on the baseline.
    /// </summary>
    void ChangeArmor() {
      if (baseNumberOfShields != 0) {
        owner.RemoveArmorChange(_armorString);
        var newArmor = 100 * (1 - Mathf.Pow(1 - AISettings.Instance.ShieldValue, shieldsAndReflectors.Count));
        owner.AddArmorChange(_armorString, newArmor);
      } else {
        if (owner != null) {
          owner.RemoveArmorChange(_armorString);
        }
      }
    }

    /// <summary>
    /// Puts the weapon prefab on each "WeaponParent" marker, which also matches "WeaponParentSWM",
    /// and the model under the prefab. It sets up the IWeaponView as PRIMARY, then moves the
    /// "WM_ME_Mesh" transforms beside the marker onto the weapon.
    /// </summary>
    void SetupWeapon(Detachable detachScript) {
      if (!string.IsNullOrEmpty(weaponID)) {
        var allChilds = detachScript.transform.GetComponentsInChildren<Transform>();
        RepositoryItem item = GameView.Instance.Inventory.GetItemByID(weaponID);
        for (var i = 0; i < allChilds.Length; i++) {
          if (allChilds[i].name.Contains("WeaponParent")) {
            var newParent = AddPrefab(item.prefab, allChilds[i]);
            var modelParent = AddPrefab(item.model.gamePrefab, newParent);
            var weapon = newParent.gameObject.GetComponent<IWeaponView>();
            weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, modelParent);
            var weaponMountOldChilds = allChilds[i].parent.GetComponentsInChildren<Transform>();
            for (var j = 0; j < weaponMountOldChilds.Length; j++) {
              if (weaponMountOldChilds[j].name.Contains("WM_ME_Mesh")) {
                weaponMountOldChilds[j].SetParent(newParent);
              }
            }
          }
        }
      } else {
        Debug.LogError("Wanted to add weapon on DetachableManager but WeaponID is not set on: " + owner);
      }
    }

    void SetupWeaponShortMount(Detachable detachScript) {
      if (!string.IsNullOrEmpty(weaponID)) {
        var allChilds = detachScript.gameObject.transform.GetComponentsInChildren<Transform>();
        RepositoryItem item = GameView.Instance.Inventory.GetItemByID(weaponID);
        // Stops before anything is instantiated when the inventory has no such item or the item
        // has no prefab.
        if (item == null || item.prefab == null) {
          Debug.LogError("No weapon " + weaponID + " available in inventory!");
          return;
        }
        bool hadWeaponMount = false;
        for (var i = 0; i < allChilds.Length; i++) {
          if (allChilds[i].name.Contains("WeaponParent")) {
            hadWeaponMount = true;
            var newParent = AddPrefab(item.prefab, allChilds[i]);
            var modelParent = AddPrefab(item.model.gamePrefab, newParent);
            var weapon = newParent.gameObject.GetComponent<IWeaponView>();
            weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, modelParent);
            weapon.SetOwner(owner);
            var weaponMountOldChilds = allChilds[i].parent.GetComponentsInChildren<Transform>();
            for (var j = 0; j < weaponMountOldChilds.Length; j++) {
              if (weaponMountOldChilds[j].name.Contains("WM_ME_Mesh")) {
                weaponMountOldChilds[j].SetParent(newParent);
              }
            }
          }
        }
        if (!hadWeaponMount) {
          Debug.LogError("Did not find weaponmount for short weapon");
        }
      } else {
        Debug.LogError("Wanted to add weapon on DetachableManager but WeaponID is not set on: " + owner);
      }
    }

    /// <summary>
    /// Only "WeaponParentSWM" markers get a weapon here, and the rotator mesh is moved onto it.
    /// </summary>
    void SetupSpecialWeapon(Detachable detachScript) {
      if (!string.IsNullOrEmpty(weaponID)) {
        var allChilds = detachScript.transform.GetComponentsInChildren<Transform>();
        RepositoryItem item = GameView.Instance.Inventory.GetItemByID(weaponID);
        for (var i = 0; i < allChilds.Length; i++) {
          if (allChilds[i].name.Contains("WeaponParentSWM")) {
            var newParent = AddPrefab(item.prefab, allChilds[i]);
            var modelParent = AddPrefab(item.model.gamePrefab, newParent);
            var weapon = newParent.gameObject.GetComponent<IWeaponView>();
            weapon.Setup(WeaponModel.WeaponSlot.PRIMARY, modelParent);
            var weaponMountOldChilds = allChilds[i].parent.GetComponentsInChildren<Transform>();
            for (var j = 0; j < weaponMountOldChilds.Length; j++) {
              if (weaponMountOldChilds[j].name.Contains("NEU_Weaponmount_Rotator_Mesh")) {
                weaponMountOldChilds[j].SetParent(newParent);
              }
            }
          }
        }
      } else {
        Debug.LogError("Wanted to add weapon on DetachableManager but WeaponID is not set on: " + owner);
      }
    }

    Transform AddPrefab(Transform prefab, Transform parent) {
      // The position does not matter, because SetParent resets the local pose; the clone keeps
      // Unity's default "(Clone)" name.
      var tmp = Instantiate(prefab, Vector3.zero, parent.rotation);
      SetParent(tmp, parent);
      return tmp;
    }

    /// <summary>
    /// Zeroing the local pose after reparenting places the child exactly on the parent's pivot,
    /// with the parent's rotation and scale.
    /// </summary>
    void SetParent(Transform child, Transform parent) {
      child.SetParent(parent);
      child.localPosition = Vector3.zero;
      child.localRotation = Quaternion.identity;
      child.localScale = Vector3.one;
    }
  }
}
