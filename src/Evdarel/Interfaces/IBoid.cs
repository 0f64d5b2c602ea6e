/*
 * Boid contract: direction and position can be set, forward is read-only, and type is an int.
 * getBehavior returns the IBoidBehavior for a given System.Type, alongside its GameObject, sky
 * actor view, activity state, harpoon eligibility and external speed.
 */
using Evdarel.Boid.Behaviors;
using UnityEngine;

namespace Evdarel.Interfaces
{
	public interface IBoid
	{
		Vector3 direction {get;set;}
		Vector3 position { get; set; }
		Vector3 forward { get;}
		int type { get;  }
		bool isDestroyed();
		IBoidBehavior getBehavior(System.Type behavior);
		GameObject GameObject { get; }
		ISkyActorView SkyActorView { get; }
		bool IsActive ();
		bool CanBeHarpooned { get; }
		float ExternalSpeed { get; set; }
	}
	
}
