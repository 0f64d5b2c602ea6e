/*
 * Source of achievement definitions, returned as a list of AchievementDataModel entries.
 */
using System.Collections.Generic;

namespace Evdarel.Achievements.Framework.Provider
{
    public interface IAchievementProvider
    {
        IList<AchievementDataModel> GetAchievements();
    }
}
