namespace Evdarel.Achievements.Framework.Provider
{
    // One row of the achievement table.
    public class AchievementDataModel : IAchievementData
    {
        public string ID;
        public string Name;
        public string Description;
        public StatDataType DataType;
        public int MaxValue;
    }
}
