/*
 * Generic controller for shot models: it stores a damage amplifier and reports when a shot has
 * outlived its lifetime.
 */
namespace Evdarel
{
	public class ShotController<M> : BaseController<M> where M : ShotModel
	{

		/* Function ************************************************/
		public void AddAmplifier(float amount)
		{
			var model = Model;
			model.DamageAmplifier = amount;
		}


		public bool CheckDeathByAge()
		{
			var model = Model;
			if (model.LifeTimer > Model.lifeTime)
			{
				return true;
			}
			return false;
		}
	}
}
