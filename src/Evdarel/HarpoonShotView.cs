/*
 * Handles a harpoon projectile's trigger contact. It skips the owner, objects tagged CoopShield
 * and objects carrying IgnoreHook. Otherwise it raises OnHit with the collider and a stick
 * position, pushes the hit rigidbody, damages an ISkyActorView parent and destroys the shot. The
 * stick flags and segment weight are read straight from the model. Awake fills a static layer
 * mask, shared by every harpoon shot, from the physics collision matrix while that mask is still
 * zero.
 */
using System;
using System.Linq;
using UnityEngine;
using Actors.AI;
using Evdarel.Interfaces;

namespace Evdarel
{
    public class HarpoonShotView : ShotView<HarpoonShotModel, HarpoonShotController>
    {
        public bool SticksToObstacles => Model.sticksToObstacles;
        public bool SticksToEnemies => Model.sticksToEnemies;
        public bool SticksToFish => Model.sticksToFish;
        public bool SticksToWeapons => Model.sticksToWeapons;
        public bool SticksToPickUps => Model.sticksToPickUps;

        private static LayerMask _harpoonLayerMask = 0;
        public event EventHandler<EventArgs<Collider, Vector3>> OnHit;

        public IWeaponView MyWeapon;

        public Transform Source => Model.source;

        /// <summary>
        /// Keeps the first source assigned; later calls do nothing while Model.source is already
        /// set.
        /// </summary>
        public void SetSource(Transform trans)
        {
            if (Model.source == null)
            {
                Model.source = trans;
            }
        }

        /// <summary>
        /// Casts a 50-unit ray that starts 10 units behind the shot and points at the target's
        /// centre, and returns where it meets targ. If no hit on targ is found, it returns targ's
        /// position. For a target 30 units ahead, the ray spans from 10 behind the shot to 40 past
        /// it.
        /// </summary>
        private Vector3 getImpactPos(Collider targ)
        {
            Vector3 dirToTarg = (targ.transform.position - transform.position).normalized;
            Ray ray = new Ray(transform.position - 10f * dirToTarg, dirToTarg);
            RaycastHit[] alles = Physics.RaycastAll(ray, 50f);
            RaycastHit hitPoint = alles.FirstOrDefault(h => h.collider == targ);
            if (hitPoint.collider == null)
                return targ.transform.position;

            return hitPoint.point;
        }

        public override void OnTriggerEnter(Collider other)
        {
            if (other.gameObject == Owner.myTransform.gameObject)
                return;

            if (other.gameObject.tag.Equals("CoopShield"))
            {
                return;
            }

            IgnoreHook ignoreHook = other.gameObject.GetComponent<IgnoreHook>();
            if (ignoreHook != null)
            {
                return;
            }

            Vector3 pos = transform.position;
            // The default stick point lies AdditionalStickTravelDistance ahead of the shot along
            // its forward axis.
            pos += transform.forward * Model.AdditionalStickTravelDistance;

            if (OnHit != null)
            {      
                // This is checked only when a handler is attached. A boid sticks at its own
                // centre, and a boid that cannot be harpooned destroys the shot with no OnHit,
                // push or damage.
                IBoid targ = other.gameObject.GetComponent<IBoid>();
                if (targ != null)
                {
                    pos = other.gameObject.transform.position;
                    if (!targ.CanBeHarpooned)
                    {
                        DestroyMe();
                        return;
                    }
                }

                if (OnHit != null)
                {
                    OnHit(this, new EventArgs<Collider, Vector3>(other, pos));
                }
            }


            //applying some force (feels like shit)
            Rigidbody rigid = other.gameObject.GetComponentInChildren<Rigidbody>();
            // Applies an impulse of 10 along the line from the shot to other's centre, on the
            // first Rigidbody found on other or its children.
            if (rigid != null)
            {
                Vector3 dir = (other.transform.position - transform.position).normalized;
                rigid.AddForce(dir * 10f, ForceMode.Impulse);
            }

            //Deal damage
            if (other.gameObject.GetComponentInParent<ISkyActorView>() != null)
            {
                // Damage goes to the nearest ISkyActorView in other's parents and is credited to
                // Owner.
                other.gameObject.GetComponentInParent<ISkyActorView>().GotAttackedBy(this.Owner, Damage);
            }
            DestroyMe();
        }

        public override void DestroyMe()
        {
            base.DestroyMe();
            // A type test, not Unity's null: a gun destroyed with its owner still drops the hit
            // handler, or the pooled shot would call it when it next hits.
            if (MyWeapon is HarpoonGunView gunView)
            {
                gunView.UnregisterShot(this);
            }
        }

        public override void Awake()
        {
            base.Awake();
            // Zero means not built yet. Bit i is set unless collisions between this shot's layer
            // and layer i are ignored; a shot whose layer ignores only layer 2 gets every bit
            // except bit 2.
            if (_harpoonLayerMask == 0)
            {
                for (int i = 0; i < 32; i++)
                {
                    _harpoonLayerMask |= !Physics.GetIgnoreLayerCollision(this.gameObject.layer, i) ? (1 << i) : 0;
                }
            }
        }

        /// <summary>
        /// Returns the model's segment weight unchanged.
        /// </summary>
        public float GetWeight() { return Model.harpoonSegmentWeight; }
    }
}
