/*
 * XBL achievement data that adds a string ID to IAchievementData.
 */
namespace Evdarel.Achievements.Framework.XBL
{
    public interface IXBLAchievementData : IAchievementData
    {
        string ID { get; }
    }
}
