/*
 * Marker with no data; as a PropertyAttribute it only tags a field for an editor drawer.
 */
using UnityEngine;

namespace Evdarel.SaveSystem.SType
{
	public class SaveTypeStyleAttribute : PropertyAttribute
	{
		public SaveTypeStyleAttribute() { }
	}
}
