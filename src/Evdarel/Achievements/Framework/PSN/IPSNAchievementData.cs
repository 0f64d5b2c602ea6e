/*
 * PSN achievement data that adds an integer trophy ID to IAchievementData.
 */
namespace Evdarel.Achievements.Framework.PSN
{
    public interface IPSNAchievementData : IAchievementData
    {
        int TrophyID { get; }
    }
}
