/*
 * Implements IActivable by turning the whole GameObject on or off.
 */
using UnityEngine;

namespace Assets.Scripts.Actors.ActionAI.Core.AIMisc
{
	public class AIGameObjectActivator : MonoBehaviour, global::ActionAI.Core.AIMisc.IActivable
	{
		public void Activate()
		{
			gameObject.SetActive(true);
		}

		public void Deactivate()
		{
			gameObject.SetActive(false);
		}
	}
}
