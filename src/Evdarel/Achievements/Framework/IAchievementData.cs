namespace Evdarel.Achievements.Framework
{
    // Platform data of one achievement; the Steam, PSN and XBL data extend it.
    public interface IAchievementData
    {
    }
}
