/*
 * This save-strategy extension exposes a write-only IsSingleSaveFile flag.
 */
using System;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public interface ISingleSaveFileAwareStrategy : ISaveStrategy, IDisposable
    {
        bool IsSingleSaveFile { set; }
    }
}
