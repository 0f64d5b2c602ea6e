/*
 * This save-system variant adds calls that save, load and delete everything through a single file.
 */
using System;
using Evdarel.SaveSystem.SaveStrategies;

namespace Evdarel.SaveSystem
{
    public interface ISingleSaveFileSaveSystem : ISaveSystem, IDisposable
    {
        void SaveAllSingleFile ();
        void LoadAllSingleFile ();
        void DeleteAllSingleFile ();
    }
}
