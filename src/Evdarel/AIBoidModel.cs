using UnityEngine;

namespace Evdarel
{
	[System.Serializable]
	public sealed class AIBoidModel : BaseModel
	{
		[Header("Behavior Update")]

		[HideInInspector]
		public Vector3 Direction;

		internal float CurrRotSpeed;

		internal Vector2 CurrSpeedRange;

		internal float InitAnimSpeed;

		[Header("Types")]
		[Tooltip("this the the type of the swarm, each swarm identifies itself through this ID, " +
					"if you want to have different swarms\nthen give them here two different IDs and they will not merge")]
		public int Type;

		[HideInInspector]
		public bool UpdateCicleRunning;

		[Header("Performance")]
		// always process, ignoring the camera frustum
		public bool AlwaysProcess;

		[Header("Update")]
		public float TickInterval = 0.2f;

		public float RotationSpeed = 3;

		[Header("Movement")]
		// speed range of the agents
		public Vector2 DefaultSpeed = new Vector2(20, 40);

		public float MaxAnimSpeed = 2;

		public float SpeedChange = 10;

		internal float SpeedChangeAmplifier = 1;

		// whether the agents actually move or just do their behaviour at the init position
		public bool DoesMove = true; 

		// whether the agents will change their directions over time on their own
		public bool DoesChangeDir = true;

		[HideInInspector]
		public bool CanBeHarpooned = true;

		[Header("Constants")]
		// max distance to look for obstacles, flee targets etc.
		// a smaller distance makes it a lot faster, so always try to use the lowest value possible
		public float InitCollectRange = 100;

		public float ScanRange = 100;
	}
}
