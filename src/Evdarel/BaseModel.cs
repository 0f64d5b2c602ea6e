/*
 * Empty serializable base class that the generic views and controllers require for their models.
 */
using UnityEngine;

namespace Evdarel {
	[System.Serializable]
	public class BaseModel
	{
		public BaseModel()
		{

		}
	}
}
