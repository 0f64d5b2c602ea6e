/*
 * Base view for static enemies. It takes the current layer on Awake, destroys itself on the first
 * level change, and on death spawns whichever explosion effects are enabled.
 */
using System;

namespace Evdarel {
public class StaticAIViewInverseProxy<M, C> : PlaneAIView<M, C> where M : PlaneAIModel where C : PlaneAIController<M>, new() {
	public bool hasexplosion = true;
		public bool hashugeexplosion = false;
		public override void Awake() {
			// base.Awake is not called, so PlaneAIView setup such as game-state registration and
			// the spectrum cap is skipped.
			LevelModel.OnLevelChanged += this.LevelChanged;
			if(GameView.Instance != null && GameView.Instance.LevelView != null)
				Controller.SetLayer(GameView.Instance.LevelView.CurrentLayer);
		}

		void LevelChanged(object sender, EventArgs<int> args) { 
			// Unsubscribes first, so the handler does not run again for a destroyed object.
			LevelModel.OnLevelChanged -= this.LevelChanged;
			Controller.LayerChanged(args.Value);
			gameObject.SetActive(Model.IsReallyActive);
			UnityEngine.Object.Destroy(gameObject);
		}

	public override void OnDeath() {
		if (hasexplosion) 
			ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.EnemyExplosion, transform.position);
		if (hashugeexplosion)
			ParticleSpawner.Instance.RequestParticle(ParticleSpawner.ParticleType.NukeExplode, transform.position);
		base.OnDeath();
		}
	}
}
