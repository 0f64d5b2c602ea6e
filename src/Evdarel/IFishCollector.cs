/*
 * Fish count that IncreaseFishCount raises without taking an amount.
 */
namespace Evdarel
{
	public interface IFishCollector
	{
		void IncreaseFishCount();
	}
}
