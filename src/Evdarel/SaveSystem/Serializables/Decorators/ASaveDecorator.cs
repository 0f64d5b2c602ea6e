/*
 * Base component for saveable decorators. Subclasses must provide Migrate and may extend the
 * settable UniqueIdentifier.
 */
using UnityEngine;

namespace Evdarel.SaveSystem.Serializables.Decorators
{
	public abstract class ASaveDecorator : MonoBehaviour, ISaveable
	{
		public abstract MigrationData Migrate(MigrationData data, int currentVersion, int latestVersion);

		public virtual string UniqueIdentifier { get; set; }
	}
}
