/*
 * Achievement that also exposes data of type TD, such as the PSN, Steam or XBL data interfaces.
 */
namespace Evdarel.Achievements.Framework
{
    public interface IAchievementWithData<TD> : IAchievement where TD : IAchievementData
    {
        TD Data { get; }
    }
}
