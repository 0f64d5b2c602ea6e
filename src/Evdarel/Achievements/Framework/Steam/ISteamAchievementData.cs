/*
 * Steam achievement data: API names for the achievement and its stat, plus a settable untyped
 * online stat.
 */
namespace Evdarel.Achievements.Framework.Steam
{
    public interface ISteamAchievementData : IAchievementData
    {
        string AchievementApiName { get; }
        string StatApiName { get; }
        object OnlineStat { get; set; }
    }
}
