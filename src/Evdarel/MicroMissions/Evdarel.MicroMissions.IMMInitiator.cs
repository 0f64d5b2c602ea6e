/*
 * This mission-starter contract has a single parameterless Initiate method.
 */
namespace Evdarel.MicroMissions
{
    public interface IMMInitiator
    {
        void Initiate();
    }
}
