/*
 * Advances or resets the level number and measures the squared horizontal distance to a camera
 * position that LevelView refreshes.
 */
using UnityEngine;

namespace Evdarel 
{
	public class LevelController : BaseController<LevelModel>
	{
		public Vector3 CamPosition;

		public void SetupLevel() {
			Model.SetLevel(Model.CurrentLevel + 1);
		}

		public void Reset()
		{
			Model.SetLevel(0);
		}

        public float GetPlanarSquareDistanceToCam(Vector3 pos)
        {
            var vBetween = CamPosition - pos;

            // Height is ignored: a camera at (3, 10, 4) and a point at the origin give 25.
            return (vBetween).x * (vBetween).x + (vBetween).z * (vBetween).z;
        }
    }
}
