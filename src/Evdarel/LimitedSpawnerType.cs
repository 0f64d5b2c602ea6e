/*
 * Kinds of limited spawner: Jellyfish, which is zero and the default, and Drone.
 */
using Evdarel.AI.Personas;
using UnityEngine;

namespace Evdarel
{
	public enum LimitedSpawnerType { 
		Jellyfish,
		Drone
	}
}
