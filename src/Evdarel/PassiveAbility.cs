using Evdarel;

using Evdarel.Items;

namespace Evdarel
{
	/// <summary>
	/// Base for passive abilities; subclasses call SetupAbility first so owner is set before they
	/// use it.
	/// </summary>
	public class PassiveAbility : NonMonoListener, IPassiveAbility
	{
		//the owner of this ability instance
		//the target for all your ability stuff
		protected IPlayerPlane owner;

		public PassiveAbility()
		{
		}

		public virtual void SetupAbility(IPlayerPlane owner)
		{
			this.owner = owner;
			// Every passive resets the spawn rate to 1, so a subclass that changes it must do so
			// after this base call.
			GameView.Instance.SetSpawnRateFactor(1f);
		}

		protected bool CheckForDummy()
		{
			if (owner is DummySkyActor)
				return true;

			return false;
		}
	}
}
