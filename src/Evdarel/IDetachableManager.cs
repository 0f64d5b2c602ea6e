/*
 * Setup takes a sky actor, and UnregisterDetachable removes a given Detachable.
 */
namespace Evdarel
{
	public interface IDetachableManager
	{
		void UnregisterDetachable(Detachable detachable);
		void Setup(ISkyActorView skyActorView);
	}
}
