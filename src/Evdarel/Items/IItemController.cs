namespace Evdarel.Items
{
    // The controller of an item view.
    public interface IItemController
    {
    }
}
