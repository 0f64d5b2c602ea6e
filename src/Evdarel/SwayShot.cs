/*
 * Adds a sine-wave sway on top of normal shot movement. On each tick a time counter and an
 * amplitude growth counter advance, one sway value is computed and applied as a local translation
 * on each axis the model enables, and then the base update moves the shot and ages it. Both
 * counters reset in Awake and on each pool activation.
 */
using UnityEngine;
using Evdarel.Tooling;

namespace Evdarel{
	public sealed class SwayShotView : ShotView<SwayShotModel, SwayShotController>
	{
		private float increaseCounter = 0;
		private float counter = 0;
		
		private Vector3 swayVector;
		
		public override void Awake(){
			base.Awake();

			counter = 0;
			increaseCounter = 0;
		}

        public override void Activate(PoolGameObject poolObject)
        {
            base.Activate(poolObject);

            counter = 0;
            increaseCounter = 0;
        }

        public override void OnFixedUpdate(){
			if(GameView.Instance.Paused || !enabled) return;

			counter += Time.fixedDeltaTime;
			increaseCounter += Model.increase * Time.fixedDeltaTime;

			calculatePosition();

			Vector3 swayVec = new Vector3();
			if(Model.swayX) swayVec += (new Vector3(swayVector.x, 0f, 0f));
			if(Model.swayY) swayVec += (new Vector3(0f, swayVector.y, 0f));
			if(Model.swayZ) swayVec += (new Vector3(0f, 0f, swayVector.z));

			transform.Translate(swayVec);

			base.OnFixedUpdate();
		}
		
		private void calculatePosition(){
			// Amplitude grows by increase per second; with frequency 2, counter 0.125 gives sin of
			// π/2, which is 1, so the offset equals the full current amplitude.
			float value = (Model.intensity + increaseCounter) * Mathf.Sin(Model.frequency * Mathf.PI * 2f * counter);
			
			swayVector.x = swayVector.y = swayVector.z = value;
		}
	}

	public class SwayShotController : ShotController<SwayShotModel>
	{
	}
}
