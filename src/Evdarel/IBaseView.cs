namespace Evdarel
{
    // A view of the game's model-view-controller parts.
    public interface IBaseView
    {
    }
}
