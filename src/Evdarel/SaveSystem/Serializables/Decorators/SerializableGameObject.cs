/*
 * Saves a GameObject's own active flag, reached through its Transform, and applies it with
 * SetActive on load.
 */
using Evdarel.SaveSystem.Attributes;
using UnityEngine;

namespace Evdarel.SaveSystem.Serializables.Decorators
{
	public class SerializableGameObject : AGenericSaveDecorator<Transform>
	{
		[Save]
		public bool GameObjectState
		{
			get => Value.gameObject.activeSelf;
			set => Value.gameObject.SetActive(value);
		}

		/// <summary>
		/// Appends the member name, so a base of "Door" becomes "Door.GameObjectState". Only the
		/// getter is overridden, so assignments still store through the base property.
		/// </summary>
		public override string UniqueIdentifier => $"{base.UniqueIdentifier}.{nameof(GameObjectState)}";

		/// <summary>
		/// Returns the data unchanged for any pair of versions.
		/// </summary>
		[MigrateSave]
		public override MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion) => data;
	}
}
