/*
 * Weapon contract: Setup takes a slot and a mesh, and the weapon is given an actor or coop-station
 * owner, rotated, triggered and locked. It reports shots and charges through OnShot and OnCharge,
 * and it exposes salvo size, cooldown, recoil, shot prefab and shooting mode as settable
 * properties.
 */
using System;
using UnityEngine;

namespace Evdarel
{
    public interface IWeaponView
    {
        event EventHandler<EventArgs<float, bool>> OnShot;
        event EventHandler<EventArgs<float, bool>> OnCharge;
        Transform Transform { get; }
        Sprite ShopIcon { get; set;}
        Transform WeaponMount { get; set; }
        WeaponModel.WeaponSlot WeaponSlot { get; }
        IShotInfo ShotInfo();
        Vector3 StartFowardInLocal { get; }
        bool CanShoot { get; set;}
        GameObject GraphicWeapon { get; }
        void Setup(WeaponModel.WeaponSlot slot, Transform mesh);
        void SetOwner(ISkyActorView owner);
        void SetStationOwner(ICoopStation station);
        void Rotate(Quaternion newRot);
        void RotateWeapon(Quaternion newRot);
        /// <summary>
        /// Overload with a maximum angle; implementers must also provide the one-argument form.
        /// </summary>
        void RotateWeapon(Quaternion rotate, float maxAngel);
        void SetUsing(bool toggle);
        void RotateManually(Quaternion newRot);
        bool IsSingleShot { get; set; }
        bool RotationFrozen { get; set; }
        /// <summary>
        /// Through this interface, omitted arguments mean damageAmplifier 1 and forceShooting
        /// false.
        /// </summary>
        void ShootTrigger(bool isPressed, float damageAmplifier = 1, bool forceShooting = false);
        bool ContinuousShooting { get; set; }
        float RecoilPerSalve { get; set; }
        float ShotCoolDown { get; set; }
        int ShotsPerSalve { get; set; }
        Transform ShotPrefab { get; set; }
        void AddLock(float lockTime);
        void SetLock(bool locked);
        void ShowGraphics(bool showing);
        void DestroyWeapon();
        void RemoveWeapon();
        /// <summary>
        /// Both trigger methods default overrideCoroutine to true when called through this
        /// interface.
        /// </summary>
        void TriggerShotEvent(float cooldownDuration, bool overrideCoroutine = true);
        void TriggerChargeEvent(float chargeDuration, bool overrideCoroutine = true);
        IShotInfo GetShotScript();
        string WeaponID { get; set; }
        void RemoveWeaponComponent();
    }
}
