/*
 * Special ability with activate and deactivate hooks, and Teardown to release it.
 */
namespace Evdarel
{
    public interface ISpecialAbility
    {
        void OnActivateAbility();
        void OnDeactivateAbility();
        void Teardown();
    }
}
