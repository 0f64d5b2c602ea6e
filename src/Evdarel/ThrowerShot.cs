/*
 * Flies a shot along an arc to the position of a shotIndicator object. Each tick it moves part of
 * the way toward the indicator in the horizontal plane and sets its height to a sine offset above
 * the start height. When the offset drops below zero, the shot optionally explodes and returns to
 * the pool, which destroys the indicator.
 */
using System;
using UnityEngine;
using Evdarel.Tooling; 

namespace Evdarel{

    [System.Serializable]
    public class ThrowerShotModel : ShotModel
    {
        public float shotHeight;
    }

    public sealed class ThrowerShotView : ShotView<ThrowerShotModel, ThrowerShotController>
	{
		[HideInInspector]
		public GameObject shotIndicator;

		private float _initialPosY;
		private float _shotTime;

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);

            _initialPosY = transform.position.y;
            _shotTime = 0f;
        }

        public override void Deactivate(PoolGameObject poolObject)
        {
            base.Deactivate(poolObject);

            // The indicator belongs to this shot and is destroyed when the shot leaves the pool.
            Destroy(shotIndicator);
        }

        public override void OnFixedUpdate () {
			if(GameView.Instance.Paused || !enabled) return;

			// _shotTime counts seconds, and Lerp clamps it, so the phase reaches π after one
			// second whatever lifeTime is.
			float timeFactor = Mathf.Lerp(0f, Mathf.PI, _shotTime);
			float sinOffset = Mathf.Sin(timeFactor) * Model.shotHeight;

            // Each tick covers a fixed fraction of the remaining distance: lifeTime 1 with a 0.02
            // step moves 4 percent per tick.
            Vector3 lerpedPosition = Vector3.Lerp(transform.position, shotIndicator.transform.position, Model.lifeTime * 2f * Time.fixedDeltaTime);
			transform.position = new Vector3(lerpedPosition.x, _initialPosY + sinOffset, lerpedPosition.z);

			_shotTime += Time.fixedDeltaTime;

            // With a positive shotHeight, the offset can only fall below zero once the phase
            // reaches π, at the end of the arc.
            if(sinOffset < 0f)
            {
                if (Model.explodeOnDeath)
                {
                    AoeExplode(null);
                }

                DestroyMe();
            }
		}
	}

    public class ThrowerShotController : ShotController<ThrowerShotModel>
    {
    }
}
