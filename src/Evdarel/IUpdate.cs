namespace Evdarel
{
    // Updated each frame through MonoParent.
    public interface IUpdate
    {
        void OnUpdate();
    }
}
