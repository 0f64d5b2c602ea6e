/*
 * IMicroMission is the contract for a small mission with a title, a description and
 * MMRequirements. It exposes started and finished flags, plus methods to enter, initiate, finish
 * and reset the mission.
 */
namespace Evdarel.MicroMissions
{
    public interface IMicroMission
    {
        string MissionTitle { get; }
        string MissionDescription { get; }
        MMRequirements Requirements { get; }
        bool MissionStarted { get; }
        bool MissionFinished { get; }

        void EnterMission();
        void FinishMission(bool dontSpawnGoodie = false);
        void InitiateMission();
        void ResetMission(bool resetStats = false);
    }
}
