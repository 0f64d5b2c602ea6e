/*
 * Each fixed step ages the shot and destroys it past its lifetime. It scales the shot linearly
 * between the model's two scales. It then moves the shot by its forward speed plus a throw push
 * that fades to zero over timeTillStandstill, adding accumulated fake gravity when enabled.
 */
using UnityEngine;

namespace Evdarel
{
    public sealed class ScalingShotView : ShotView<ScalingShotModel, ScalingShotController>
    {
        private Vector3 fakeGravity;

        public override void Awake()
        {
            // Set in Awake, and again when a new flight starts with a zero life timer.
            fakeGravity = Model.fakeGravityStart;
            base.Awake();
        }

        public override void OnFixedUpdate()
        {
            if (GameView.Instance.Paused || !enabled)
                return;

            if (Model.LifeTimer <= 0f)
                fakeGravity = Model.fakeGravityStart;


            Model.LifeTimer += Time.fixedDeltaTime;

            if (Controller.CheckDeathByAge())
            {
                if (Model.explodeOnDeath)
                {
                    AoeExplode(null);
                }
                DestroyMe();
            }


            // The fraction of lifetime used: with lifeTime 2 and LifeTimer 1, the ratio is 0.5 and
            // the scale sits halfway between start and end.
            float ratio = (1 / Model.lifeTime) * Model.LifeTimer;
            Vector3 diffs = new Vector3(Model.startscale.x + (Model.endscale.x - Model.startscale.x) * ratio, Model.startscale.y + (Model.endscale.y - Model.startscale.y) * ratio, Model.startscale.z + (Model.endscale.z - Model.startscale.z) * ratio);
            this.transform.localScale = diffs;

            // With timeTillStandstill 0.25 and LifeTimer 0.1, the factor is 0.4 and the push is
            // 60% of throwAcceleration. Negative components clamp to zero.
            float factor = Mathf.Min((1 / Model.timeTillStandstill) * Model.LifeTimer, 1f);
            Vector3 throwAcceleration = new Vector3(
                Mathf.Max(Model.throwAcceleration.x / 1f * (1 - factor), 0),
                Mathf.Max(Model.throwAcceleration.y / 1f * (1 - factor), 0),
                Mathf.Max(Model.throwAcceleration.z / 1f * (1 - factor), 0)
                );
            // Unlike the other shots, speed here is multiplied by fixedDeltaTime, so it is a rate
            // per second.
            transform.Translate(throwAcceleration.x * Time.fixedDeltaTime, throwAcceleration.y * Time.fixedDeltaTime, (throwAcceleration.z + Model.speed) * Time.fixedDeltaTime);

            //fake gravity using acceleration model.
            if (Model.addFakeGravity)
            {
                // Each step lowers the stored vertical velocity by 9.81 times the step, then moves
                // the shot by that velocity.
                fakeGravity = new Vector3(fakeGravity.x, fakeGravity.y - 9.81f * Time.fixedDeltaTime,
                    fakeGravity.z);
                transform.Translate(fakeGravity.x * Time.fixedDeltaTime, fakeGravity.y * Time.fixedDeltaTime, fakeGravity.z * Time.fixedDeltaTime);
            }
        }
    }
}
