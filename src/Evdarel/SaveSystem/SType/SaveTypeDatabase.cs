/*
 * Editor-created asset that lists the SaveType values a project uses. The list is returned
 * directly, so callers add or remove entries in place.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.SaveSystem.SType
{
	[CreateAssetMenu(fileName = "SaveTypeDatabase", menuName = "☼ Evdarel/SaveType Database")]
	public class SaveTypeDatabase : ScriptableObject
	{
		[SerializeField, UsedImplicitly]
		private List<SaveType> _saveTypes = new List<SaveType>();

		public List<SaveType> SaveTypes => _saveTypes;
	}
}
