/*
 * Shot controller bound to the accelerating shot model, adding nothing beyond the generic shot
 * controller.
 */
using UnityEngine;

namespace Evdarel
{
	public class AcceleratingShotController : ShotController<AcceleratingShotModel>
	{
	}
}
