/*
 * Exposes an ItemGrid through GetItemGrid.
 */
namespace Evdarel
{
	public interface IScrollGrid
	{
		ItemGrid GetItemGrid();
	}
}
