/*
 * Connects a weapon's model and controller to the scene. The controller decides from the trigger
 * state and the time whether a shot may fire. The view then starts the cooldown, applies recoil to
 * the owner and takes a shot from the object pool, handing it the owner, station, weapon and any
 * damage amplifier. The view also turns the weapon and a separate graphic, runs a cooldown
 * coroutine whose presence IsCoolingDown reports, and removes or destroys the weapon with or
 * without its graphic. Awake must run before shooting so the audio object and the resting forward
 * are known.
 */
using System;
using System.Collections;
using Evdarel.Audio;
using UnityEngine;

namespace Evdarel
{
    public class WeaponView<M, C> : BaseView<M, C>, IWeaponView
        where M : WeaponModel
        where C : WeaponController<M>, new()
    {
        public event EventHandler<EventArgs<float, bool>> OnShot;
        public event EventHandler<EventArgs<float, bool>> OnCharge;

        public Transform shotPrefab;
        /// <summary>
        /// The owner receives the recoil and is handed to every shot. When it is null, no recoil is
        /// applied.
        /// </summary>
        public ISkyActorView owner;
        protected ICoopStation stationOwner;
        /// <summary>
        /// Always holds the most recent shot, because InstantiateShot updates it after every shot.
        /// </summary>
        protected GameObject lastShot;
        protected AudioActionObject audioObject;
        protected float CooldownTime { get; set; }
        private GameObject graphicWeapon;
        /// <summary>
        /// The weapon's forward in its parent's space at Awake. RotateWeapon limits the aim around
        /// this resting direction.
        /// </summary>
        private Vector3 startForwardInLocal;
        /// <summary>
        /// Non-null exactly while a cooldown wait is running.
        /// </summary>
        private Coroutine cooldownRoutine;
        private bool continuousShooting;

        public Transform Transform { get { return transform; } }
        public Sprite ShopIcon { get; set; }
        public Transform WeaponMount { get; set; }
        public string WeaponID { get; set; }
        public WeaponModel.WeaponSlot WeaponSlot { get { return Model.weaponSlot; } }
        public Vector3 StartFowardInLocal { get { return startForwardInLocal; } }
        /// <summary>
        /// When false, ShootTrigger fires only if forceShooting is passed. RemoveWeapon clears it.
        /// </summary>
        public bool CanShoot { get; set; } = true;
        public GameObject GraphicWeapon { get { return graphicWeapon; } }
        public bool IsSingleShot { get { return Model.isSingleShot; } set { Model.isSingleShot = value; } }
        public bool RotationFrozen { get; set; }
        public float RecoilPerSalve { get { return Model.recoil; } set { Model.recoil = value; } }
        public float ShotCoolDown { get { return Model.shotCooldown; } set { Model.shotCooldown = value; } }
        public int ShotsPerSalve { get { return Model.shotsPerSalve; } set { Model.shotsPerSalve = value; } }
        public Transform ShotPrefab { get { return shotPrefab; } set { shotPrefab = value; } }
        protected float ShotCooldown { get { return Model.shotCooldown; } }
        /// <summary>
        /// Tracks the coroutine, not the controller's own timing, so it reflects the last duration
        /// passed to TriggerShotEvent.
        /// </summary>
        protected bool IsCoolingDown { get { return cooldownRoutine != null; } }

        // Fires by itself every frame while set, e.g. on boss weapons that no input drives.
        public bool ContinuousShooting
        {
            get { return continuousShooting; }
            set
            {
                continuousShooting = value;
                // While set, OnUpdate presses the trigger every frame, and the controller's timing
                // still decides when a shot actually fires.
                if (value) RegisterUpdate();
                else UnregisterUpdate();
            }
        }

        public override void Awake()
        {
            base.Awake();
            audioObject = GetComponentInChildren<AudioActionObject>();
            // Stored in local space, so the resting direction follows the parent as it turns.
            startForwardInLocal = transform.localRotation * Vector3.forward;
            RegisterGameState();
        }

        public virtual void Start()
        {
        }

        public override void OnUpdate()
        {
            // Pressing every frame does not raise the fire rate, because the controller gates each
            // press.
            ShootTrigger(true);
        }

        public virtual void Setup(WeaponModel.WeaponSlot slot, Transform mesh)
        {
            // The slot is set through the controller, which owns the model state.
            Controller.SetSlot(slot);
            if (mesh != null)
            {
                graphicWeapon = mesh.gameObject;
            }
        }

        public virtual void SetOwner(ISkyActorView owner)
        {
            this.owner = owner;
        }

        public void SetStationOwner(ICoopStation station)
        {
            stationOwner = station;
        }

        /// <summary>
        /// Both this and GetShotScript read the component from the prefab, not from a fired shot.
        /// </summary>
        public IShotInfo ShotInfo()
        {
            return shotPrefab.GetComponent<IShotInfo>();
        }

        public IShotInfo GetShotScript()
        {
            return shotPrefab.GetComponent<IShotInfo>();
        }

        /// <summary>
        /// damageAmplifier is passed on to the shots, and forceShooting lets a caller fire while
        /// CanShoot is false.
        /// </summary>
        public virtual void ShootTrigger(bool isPressed, float damageAmplifier = 1, bool forceShooting = false)
        {
            if (!CanShoot && !forceShooting)
            {
                return;
            }
            // The controller gets the press state and the current time and answers whether a shot
            // fires now.
            if (Controller.ShootTrigger(isPressed, Time.time))
            {
                Shoot(damageAmplifier);
            }
        }

        // One trigger pull: cooldown and recoil once, then the salve.
        protected virtual void Shoot(float damageAmplifier)
        {
            CooldownTime = ShotCooldown;
            // The shot event and cooldown start before the shot spawns, always replacing a running
            // cooldown, so listeners learn the cooldown length first.
            TriggerShotEvent(Model.shotCooldown, true);
            // Recoil pushes the owner's rigidbody backwards along the weapon's forward as one
            // impulse per call. A recoil of 2 gives an impulse of 2 opposite the aim. A recoil of
            // 0 skips the push.
            if (owner != null && owner.myRigidbody != null && Model.recoil != 0)
            {
                owner.myRigidbody.AddForce(-transform.forward * Model.recoil, ForceMode.Impulse);
            }
            InstantiateShot(transform.rotation, damageAmplifier);
        }

        public virtual void InstantiateShot(Quaternion rot, float damageAmplifier = 1f)
        {
            // The shot is taken from the pool at the weapon's position with the given rotation, so
            // it may be a reused object that needs its owner and weapon set again.
            GameObject shot = GameView.Instance.GetObjectFromPool(shotPrefab.gameObject, transform.position, rot);
            IShotView shotView = shot.GetComponent<IShotView>();
            if (shotView != null)
            {
                shotView.SetOwner(owner);
                // Only a weapon with a station passes that station on to the shot.
                if (stationOwner != null)
                {
                    shotView.SetStationOwner(stationOwner);
                }
                shotView.SetWeapon(this);
                // An amplifier of 1 changes nothing, so none is added.
                if (damageAmplifier != 1)
                {
                    shotView.AddAmplifier(damageAmplifier);
                }
            }
            else
            {
                Debug.LogError("Weapon instantiated Shot but couldn't get its ShotView. On: " + gameObject);
            }
            // Each shot plays the one-shot sound, not the loop.
            PlayAudioActionObject(false);
            SetLastShot(shot);
        }

        protected void SetLastShot(GameObject shot)
        {
            lastShot = shot;
        }

        public void TriggerShotEvent(float cooldownDuration, bool overrideCoroutine = true)
        {
            // The event fires before the cooldown check, so listeners are told even when a running
            // cooldown is kept.
            if (OnShot != null) OnShot(this, new EventArgs<float, bool>(cooldownDuration, overrideCoroutine));
            if (cooldownRoutine != null)
            {
                // With overrideCoroutine false, a running cooldown is kept and the new duration is
                // dropped. With true, it restarts with the new duration.
                if (!overrideCoroutine) return;
                StopCoroutine(cooldownRoutine);
            }
            cooldownRoutine = StartCoroutine(CoolDown(cooldownDuration));
        }

        public void TriggerChargeEvent(float chargeDuration, bool overrideCoroutine = true)
        {
            if (OnCharge != null) OnCharge(this, new EventArgs<float, bool>(chargeDuration, overrideCoroutine));
        }

        private IEnumerator CoolDown(float duration)
        {
            yield return new WaitForSeconds(duration);
            // Clearing the field when the wait ends makes IsCoolingDown false again. A stopped
            // coroutine never reaches this line, so it cannot clear the field of the coroutine
            // that replaced it.
            cooldownRoutine = null;
        }

        public void AddLock(float lockTime)
        {
            // The lock is measured from the current time.
            Controller.AddLock(Time.time, lockTime);
        }

        public void SetLock(bool locked)
        {
            Controller.SetLock(locked);
        }

        public void Rotate(Quaternion newRot)
        {
            // Rotate and the single-argument RotateWeapon do the same thing, and both are ignored
            // while rotation is frozen.
            if (!RotationFrozen) Turn(newRot);
        }

        public void RotateWeapon(Quaternion newRot)
        {
            if (!RotationFrozen) Turn(newRot);
        }

        // Keeps the aim within maxAngel degrees of the weapon's resting forward.
        public void RotateWeapon(Quaternion rotate, float maxAngel)
        {
            if (RotationFrozen) return;
            // The resting direction is turned into world space through the parent, or used as it
            // is when there is no parent.
            Vector3 rest = transform.parent != null ? transform.parent.TransformDirection(startForwardInLocal) : startForwardInLocal;
            // RotateTowards turns the resting direction toward the wanted aim by at most maxAngel
            // degrees. A request 50 degrees from rest with a 30 degree limit ends 30 degrees from
            // rest.
            Vector3 dir = Vector3.RotateTowards(rest, rotate * Vector3.forward, maxAngel * Mathf.Deg2Rad, 1f);
            // LookRotation uses world up, so any roll in the requested rotation is dropped.
            Turn(Quaternion.LookRotation(dir));
        }

        public void RotateManually(Quaternion newRot)
        {
            // This path ignores RotationFrozen. Setting the local rotation and then passing on the
            // world result makes Turn affect only a detached graphic.
            transform.localRotation = newRot;
            Turn(transform.rotation);
        }

        private void Turn(Quaternion rot)
        {
            transform.rotation = rot;
            // A graphic that is a child of the weapon already turns with it, so only a detached
            // graphic is turned separately.
            if (graphicWeapon != null && !graphicWeapon.transform.IsChildOf(transform))
            {
                graphicWeapon.transform.rotation = rot;
            }
        }

        public void SetUsing(bool toggle)
        {
            // Selection is kept on the model so that other code holding the model can see it.
            Model.IsCurrentlySelected = toggle;
        }

        public void ShowGraphics(bool showing)
        {
            if (graphicWeapon != null) graphicWeapon.SetActive(showing);
        }

        public void DestroyWeapon()
        {
            // The graphic is destroyed separately, because it may live outside this object's
            // hierarchy.
            if (graphicWeapon != null) Destroy(graphicWeapon);
            Destroy(gameObject);
        }

        // The graphic stays on WeaponMount when one is set, e.g. on a part that came off.
        public void RemoveWeapon()
        {
            CanShoot = false;
            // A graphic that is the weapon object itself goes with the Destroy below. A graphic
            // elsewhere is moved to the mount keeping its world pose, or is destroyed when there
            // is no mount.
            if (graphicWeapon != null && graphicWeapon != gameObject)
            {
                if (WeaponMount != null) graphicWeapon.transform.SetParent(WeaponMount, true);
                else Destroy(graphicWeapon);
            }
            Destroy(gameObject);
        }

        public void RemoveWeaponComponent()
        {
            // Removes only this component, so the GameObject, its graphic and its children stay in
            // the scene.
            Destroy(this);
        }

        protected void PlayAudioActionObject(bool loop)
        {
            if (audioObject == null) return;
            if (loop) audioObject.StartLoop();
            else audioObject.OneShot();
        }

        protected void StopAudioActionObject()
        {
            if (audioObject != null) audioObject.StopLoop();
        }

        protected CoopPlayer getCoopPlayerOnWeapon()
        {
            // A station set through SetStationOwner wins over one found on a parent. With neither,
            // no player is returned.
            ICoopStation station = stationOwner ?? GetComponentInParent<ICoopStation>();
            return station != null ? station.CurrentPlayer : null;
        }
    }
}
