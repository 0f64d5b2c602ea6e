/*
 * Starts an upward animation under a new parent GameObject, and stops it.
 */
using UnityEngine;

namespace Evdarel
{
	public interface IMovementView
	{
		void StartUpwardsAnim(GameObject newParent);
		void StopUpwardsAnim();
	}
}
