/*
 * Passes when an actor's XZ position lies inside the camera's projected screen rectangle at that
 * actor's height, widened by a padding value.
 */
namespace Assets.Scripts.Actors.ActionAI.NCExtended.NCConditions {
	using Evdarel;
	using Evdarel.DalraDor;
	using NodeCanvas.Framework;
	using ParadoxNotion.Design;
	using UnityEngine;

	[Name("In The Screen")]
	[Category("☼ Evdarel/Conditions")]
	public class NCInTheScreen : ConditionTask {
		public BBParameter<Transform> Actor;

		public BBParameter<float> Padding;

		private Camera _cam;

		protected override string OnInit() {
			// Camera.main is cached once, so a camera change after initialisation is not picked
			// up.
			_cam = Camera.main;
            return base.OnInit();
		}

		protected override bool OnCheck() {
			if (Actor.value == null) {
                // Writes the default back into the parameter, so later checks reuse the agent's
                // transform.
                Actor.value = agent.transform;
            }

			var pos = Actor.value.position;

			// The distance passed in is the camera's height above the actor along Y.
			var screen = RMath.CalculateProjectionScreenRect(_cam, _cam.transform.position.y - pos.y);
			var padding = Padding.value;

			var convertedPos = pos.To2DXZ();
			// Padding widens every side: with xMin = -10, xMax = 10 and a padding of 2, any x from
			// -12 to 12 passes. A negative padding shrinks the area.
			return convertedPos.x >= screen.xMin - padding && convertedPos.x <= screen.xMax + padding
																		 && convertedPos.y >= screen.yMin - padding && convertedPos.y <= screen.yMax + padding;
		}
	}
}
