/*
 * Charges a lobbed shot while the trigger is held and fires it on release. Holding sets a flag;
 * the fixed update then grows currCharge toward chargeTime, and without the flag the charge decays
 * at aimGuardRollbackSpeed. In both cases the controller rescales the aim guard. Releasing after a
 * charge runs a coroutine that presses and then releases the base trigger a frame apart. The
 * spawned shot gets an indicator placed at a distance set by the charge. Enabling the object or
 * any game state change resets the charge.
 */
using System.Collections;
using UnityEngine;

namespace Evdarel
{
    public class ThrowerGunView : WeaponView<ThrowerGunModel, ThrowerGunController>
    {
        public Transform aimGuard;
        public Transform aimGuardHLinesRoot;
        public GameObject shotIndicator;
        AimLines[] aimGuardHLines;

        /// <summary>
        /// Pairs each horizontal line with the y scale captured at Start, which is the base for the
        /// counter-scaling.
        /// </summary>
        public struct AimLines
        {
            public Transform Transform;
            public float IntialScale;
        }

        float currCharge;
        bool charge;
        float initZScale;

        void OnDisable()
        {
            UnregisterFixedUpdate();
            UnregisterGameState();
        }

        void OnEnable()
        {
            RegisterFixedUpdate();
            RegisterGameState();

            ResetState();
        }

        public override void Start()
        {
            // Takes a one-time snapshot of every direct child of the lines root.
            aimGuardHLines = new AimLines[aimGuardHLinesRoot.childCount];
            int i = 0;
            foreach (Transform t in aimGuardHLinesRoot)
            {
                aimGuardHLines[i] = new AimLines() { Transform = t, IntialScale = t.localScale.y };
                i++;
            }
        }

        private void ResetState()
        {
            currCharge = 0f;
            charge = false;
            // initZScale is fixed at 1, so a fully charged guard has a z scale of 1.
            initZScale = 1f;
            var sca = aimGuard.localScale;
            sca.z = 0f;
            aimGuard.localScale = sca;
        }

        public override void OnGameStateChanged(object sender, EventArgs<GameModel.State> e)
        {
            ResetState();
        }

        public override void OnFixedUpdate()
        {
            // The charge step is chargeTime times the step length, so a full charge takes one
            // second whatever chargeTime is. With chargeTime 2 and a step of 0.02, the step is
            // 0.04, which needs 50 steps. A full decay takes 1/aimGuardRollbackSpeed seconds.
            float delta = Model.chargeTime * Time.fixedDeltaTime;
            if (!charge)
            {
                currCharge = Mathf.Clamp(currCharge - (delta * Model.aimGuardRollbackSpeed), 0f, Model.chargeTime);
                Controller.ScaleAimGuard(aimGuard, aimGuardHLines, initZScale, currCharge);
            }
            else
            {
                // The guard is scaled before the charge grows, so it trails the charge by one
                // step.
                Controller.ScaleAimGuard(aimGuard, aimGuardHLines, initZScale, currCharge);
                currCharge = Mathf.Clamp(currCharge + delta, 0f, Model.chargeTime);
            }
        }

        public override void ShootTrigger(bool isPressed, float damageAmplifier = 1, bool forceShooting = false)
        {
            if (!CanShoot && !forceShooting)
                return;

            if (isPressed)
            {
                charge = true;

            }
            else
            {
                // A release fires only if a charge was started; a release with no earlier press is
                // ignored.
                if (charge)
                {
                    StartCoroutine(SimulateAnAutoFireShot());
                }
                charge = false;
            }
        }

        private IEnumerator SimulateAnAutoFireShot()
        {
            // A press followed by a release a frame later drives the base trigger like a tap, with
            // an amplifier of 1.
            base.ShootTrigger(true, 1f, false);
            yield return new WaitForEndOfFrame();
            base.ShootTrigger(false, 1f, false);
        }

        public override void InstantiateShot(Quaternion rot, float damageAmplifier = 1)
        {

            base.InstantiateShot(rot, damageAmplifier);

            ThrowerShotView shotView = lastShot.GetComponent<ThrowerShotView>();

            // The distance is the charge fraction times range, clamped. With range 10 and minRange
            // 3, a quarter charge gives 2.5, which is raised to 3.
            float distanceToTraveld = Mathf.Clamp(currCharge / Model.chargeTime * Model.range, Model.minRange, Model.range);

            GameObject target = Instantiate(shotIndicator, transform.position, transform.rotation);
            // The indicator is moved down by its first child's local y and then forward by that
            // distance along its own axes.
            target.transform.Translate(0f, -target.transform.GetChild(0).localPosition.y, distanceToTraveld);
            target.GetComponentInChildren<Animator>().speed = 4f; /// Speed up bounce anim cause its so nice

            shotView.shotIndicator = target;
        }
    }
}
