/*
 * Component notified with its PoolGameObject when that pooled object is activated or deactivated.
 */
namespace Evdarel
{
    public interface IPoolComponent
    {
        void Activate(PoolGameObject poolObject);
        void Deactivate(PoolGameObject poolObject);
    }
}
