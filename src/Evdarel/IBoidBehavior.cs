/*
 * Boid behavior, advanced through OnUpdateBoid.
 */
namespace Evdarel
{
	public interface IBoidBehavior
	{
		void OnUpdateBoid();
	}
}
