/*
 * This goal contract has one method, EvaluateMission, which returns a bool verdict.
 */
namespace Evdarel.MicroMissions
{
    public interface IMMGoal
    {
        bool EvaluateMission();
    }
}
