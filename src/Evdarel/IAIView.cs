/*
 * AI actor view: it takes a home point, deactivates colliders for a given duration, exposes its
 * persona, hostility and processing flags and its loot manager, registers and unregisters
 * loot-drop handlers, and holds a settable spawner.
 */
using Evdarel.AI.Personas;
using Evdarel.Helpers;

namespace Evdarel
{
	public interface IAIView
	{
		void SetHomePoint(VecOrTrans homePoint);
		void ColliderStartDeactivation(float duration);
		IPersona CurrentPersona {get;}
		bool AlwaysProcess { get; set; }
		bool IsReallyActive { get; set; }
		bool IsHostile { get; }
		Items.LootManager MyLootManager { get; }
		void RegisterOnLootDrop(System.EventHandler<OnLootDropArgs> action);
		void UnregisterOnLootDrop(System.EventHandler<OnLootDropArgs> action);
		IPlaceHolderSpawner MySpawner { get; set; }
	}
}
