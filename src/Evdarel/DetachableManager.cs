/*
 * Turns marker transforms under an actor into detachable parts. Setup scans the owner's hierarchy
 * for marker names, instantiates the shared Detachable prefab under each match and files the part
 * into a list for its type. Weapon mounts also get a weapon built from the inventory item named by
 * weaponID. Shields and reflectors give the owner an armor bonus under one key, and ChangeArmor
 * recomputes it after Setup and after every UnregisterDetachable, so Setup has to run before any
 * part unregisters.
 */
using System;
using System.Collections.Generic;
using Evdarel.Items;
using UnityEngine;

namespace Evdarel {
  [Serializable]
  public class DetachableManager : IDetachableManager {
    /// <summary>
    /// Number of shields and reflectors at the end of Setup, used as the denominator of the armor
    /// share; while it is zero, ChangeArmor only removes the bonus.
    /// </summary>
    int baseNumberOfShields;
    List<Detachable> shieldsAndReflectors = new List<Detachable>();
    List<Detachable> customItems = new List<Detachable>();
    List<Detachable> tanks = new List<Detachable>();
    List<Detachable> weapons = new List<Detachable>();
    /// <summary>
    /// Armor granted while every shield and reflector counted at Setup is still attached.
    /// </summary>
    public float shieldArmor = 90f;
    /// <summary>
    /// Inventory item ID used for every weapon, short-mount and special-weapon mount; if it is
    /// empty, no weapon is built and an error is logged.
    /// </summary>
    public string weaponID;
    ISkyActorView owner;
    /// <summary>
    /// Copied onto boss energy cores only when above zero; otherwise the core keeps its own value.
    /// </summary>
    public float DamageOnDetache;

    /// <summary>
    /// Key for adding and removing the bonus on the owner, so that only one such bonus is applied
    /// at a time.
    /// </summary>
    string armorString = "DetachArmor";

    public DetachableManager() {
    }

    /// <summary>
    /// Always reports false, whatever the shield lists hold.
    /// </summary>
    public bool HasShield() {
      return false;
    }

    public void Setup(ISkyActorView owner) {
      this.owner = owner;
      // The array is captured before any prefab is instantiated, so detachables added inside the
      // loop are not scanned again; it also includes the owner's own transform.
      var allChilds = owner.myTransform.GetComponentsInChildren<Transform>();
      for (var i = 0; i < allChilds.Length; i++) {
        // The first matching substring wins in this order; for example a name containing both
        // "SHORT_DM_ME" and "DM_ME_WM" becomes a WEAPON, not a SHORT_MOUNT.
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
        } else if (allChilds[i].name.Contains("DM_ME_ENERGY_CORE")) {
          SetupDetachable(allChilds[i], Detachable.DetachableTypes.BOSS_ENERGY_CORE);
        }
      }
      baseNumberOfShields = shieldsAndReflectors.Count;
      ChangeArmor();
    }

    /// <summary>
    /// Places the prefab at the marker's pose and snaps it under the marker before telling the
    /// Detachable its manager, type and owner. A missing prefab, a missing Detachable or an
    /// unlisted type only logs an error, and the part is not filed.
    /// </summary>
    void SetupDetachable(Transform newParent, Detachable.DetachableTypes detachType) {
      var detachPrefab = Actors.ActionAI.Core.AISettings.Instance.DetachablePrefab;
      if (detachPrefab != null) {
        var tmp = GameObject.Instantiate(detachPrefab, newParent.position, newParent.rotation);
        tmp.gameObject.name = detachPrefab.name;
        SetParent(tmp.transform, newParent);
        var detachScript = tmp.GetComponent<Detachable>();
        if (detachScript != null) {
          detachScript.Setup(this, detachType, owner);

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
            case Detachable.DetachableTypes.BOSS_ENERGY_CORE:
              // Boss cores break off easily and are destroyed with an explosion effect; they go to
              // customItems, which does not affect armor.
              if (DamageOnDetache > 0)
                detachScript.DamageOnDetache = DamageOnDetache;

              detachScript.behaviourOnDrop = Detachable.BehaviourOnDrop.DELAYED_DESTROY;
              detachScript.breakforce = 100;
              detachScript.destroyOnDetach = true;
              detachScript.explodeEffectOnDetach = true;
              customItems.Add(detachScript);
              break;
            default:
              Debug.LogError("Wanted to Instantiate Detachable but type '" + detachType + "' can't be instantiated. On: " + newParent);
              break;
          }
        } else
          Debug.LogError("Wanted to get Detachable on '" + tmp + "' but there is none.");
      } else
        Debug.LogError("Wanted to load 'Detachable' from Resources but couldn't find it!");
    }

  

    /// <summary>
    /// Removes the part from the list for its type and refreshes armor; a part that is not in the
    /// list leaves the lists unchanged, but armor is still recomputed.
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
        case Detachable.DetachableTypes.BOSS_ENERGY_CORE:
          customItems.Remove(oldDetach);
          break;
        default:
          Debug.LogError("Wanted to unregister Detachable but type '" + oldDetach.DetachableType + "' has no List. On: " + oldDetach.transform);
          break;
      }
      ChangeArmor();
    }

    /// <summary>
    /// The bonus is shieldArmor times the share still attached, computed in floating point: 90
    /// armor and 3 shields at Setup with 2 left gives 90 / 3 * 2 = 60, and 0 left gives 0. Removing
    /// the old bonus first keeps the changes from stacking.
    /// </summary>
    void ChangeArmor() {
      if (baseNumberOfShields != 0) {
        owner.RemoveArmorChange(armorString);
        float newArmor = shieldArmor / baseNumberOfShields * shieldsAndReflectors.Count;
        owner.AddArmorChange(armorString, newArmor);
      } else {
        if (owner != null) {
          owner.RemoveArmorChange(armorString);
        }
      }
    }

    /// <summary>
    /// Builds a weapon under each child whose name contains "WeaponParent", which also matches
    /// "WeaponParentSWM". The item's prefab goes under the marker and its model under that prefab,
    /// and the prefab's IWeaponView is set up as PRIMARY. Then "WM_ME_Mesh" transforms beside the
    /// marker are moved onto the weapon so they follow it.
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

    /// <summary>
    /// Same build as SetupWeapon, but it also hands the owner to each weapon and logs an error when
    /// the mount has no weapon marker.
    /// </summary>
    void SetupWeaponShortMount(Detachable detachScript) {
      if (!string.IsNullOrEmpty(weaponID)) {
        var allChilds = detachScript.gameObject.transform.GetComponentsInChildren<Transform>();
        RepositoryItem item = GameView.Instance.Inventory.GetItemByID(weaponID);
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
    /// Only "WeaponParentSWM" markers get a weapon, and the rotator mesh, not "WM_ME_Mesh", is
    /// moved onto it.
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
      // The spawn position does not matter, because SetParent resets the local pose.
      var tmp = GameObject.Instantiate(prefab, Vector3.zero, parent.rotation);
      tmp.gameObject.name = prefab.name;
      SetParent(tmp, parent);
      return tmp;
    }

    /// <summary>
    /// Zeroing the local pose and resetting the scale after reparenting puts the child exactly on
    /// the parent's pivot, with the parent's rotation and scale.
    /// </summary>
    void SetParent(Transform child, Transform parent) {
      child.SetParent(parent);
      child.localPosition = Vector3.zero;
      child.localRotation = Quaternion.identity;
      child.localScale = Vector3.one;
    }
  }
}
