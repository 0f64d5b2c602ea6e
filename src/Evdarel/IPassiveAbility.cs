/*
 * Passive ability bound to a player plane by SetupAbility and released by Teardown.
 */
namespace Evdarel
{
    public interface IPassiveAbility
    {
        void SetupAbility(IPlayerPlane owner);
        void Teardown();
    }
}
