/*
 * Blueprint item model whose constructor only writes an error-level log entry naming the new
 * instance.
 */
using System;
using UnityEngine;

namespace Evdarel.Items
{
	[Serializable]
	public class BlueprintItemModel : ItemModel
	{
		public BlueprintItemModel()
		{
			Debug.LogError("Setting up blueprint on: " + this);
		}
	}
}
