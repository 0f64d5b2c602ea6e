/*
 * Builds a list of TA achievements from an IAchievementProvider, with TA constrained to
 * IAchievement.
 */
using System.Collections.Generic;

using Evdarel.Achievements.Framework.Provider;

namespace Evdarel.Achievements.Framework.Factory
{
    public interface IAchievementFactory<TA> where TA : IAchievement
    {
        IList<TA> CreateAll(IAchievementProvider provider);
    }
}
