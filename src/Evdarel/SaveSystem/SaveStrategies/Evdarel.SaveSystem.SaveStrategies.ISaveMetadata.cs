/*
 * ISaveMetadata holds the last data dictionary and reports whether the result data contains a save
 * game.
 */
using System.Collections.Generic;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public interface ISaveMetadata
    {
        IDictionary<string, object> LastData { get; set; }
        bool ResultDataHasSaveGame { get; }
    }
}
