/*
 * Saves a Transform's world position, world rotation and local scale. Each is converted to a
 * plain-float struct on save and converted back on load.
 */
using Evdarel.SaveSystem.Attributes;
using UnityEngine;

namespace Evdarel.SaveSystem.Serializables.Decorators
{
	public class SerializableTransform : AGenericSaveDecorator<Transform>
	{
		[Save]
		public SerializableVector3 Position
		{
			get => (SerializableVector3)Value.position;
			set => Value.position = (Vector3)value;
		}

		[Save]
		public SerializableQuaternion Quaternion
		{
			get => (SerializableQuaternion)Value.rotation;
			set => Value.rotation = (Quaternion)value;
		}
		[Save]
		public SerializableVector3 LocalScale
		{
			get => (SerializableVector3)Value.localScale;
			set => Value.localScale = (Vector3)value;
		}

		/// <summary>
		/// A base of "Crate" becomes "Crate.Transform", a different suffix from the one
		/// SerializableGameObject appends.
		/// </summary>
		public override string UniqueIdentifier => $"{base.UniqueIdentifier}.{nameof(Transform)}";
		/// <summary>
		/// Returns the data unchanged for every version pair.
		/// </summary>
		[MigrateSave]
		public override MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion) => data;
	}
}
