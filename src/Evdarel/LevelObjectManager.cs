/*
 * Records game objects paired with a layer number and answers, by linear scan, whether an object
 * was registered on a given layer.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel
{
	public class LevelObjectManager
	{
		private List<LevelObject> levelObjects;

		public LevelObjectManager()
		{
			this.levelObjects = new List<LevelObject>();
		}

		public void Register(GameObject go, int layer)
		{
			// Nothing prevents duplicates, so one object may be registered on several layers.
			this.levelObjects.Add(new LevelObject(go, layer));
		}

		public void Reset()
		{
			if(this.levelObjects != null)
				this.levelObjects.Clear();
		}

		public bool IsOnLayer(GameObject go, int layer)
		{
			// Both the object and the layer must match the same record.
			for (int i = 0; i < levelObjects.Count; i++)
			{
				if(this.levelObjects[i].Object == go && this.levelObjects[i].Layer == layer)
					return true;
			}
			return false;
		}
	}

	public class LevelObject
	{
		public GameObject Object { get; private set; }
		public int Layer { get; private set; }

		public LevelObject(GameObject go, int layer)
		{
			this.Object = go;
			this.Layer = layer;
		}
	}
}
