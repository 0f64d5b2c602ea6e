/*
 * ISaveSystem is the save-system contract. It has a registrar of saveables and begin and finish
 * events for save, load and delete. Each of save, load and delete can act on chosen SaveType
 * values, on all of them, or on all but one. Memento creation and application round it out.
 */
using System;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;
using Evdarel.SaveSystem.SType;

namespace Evdarel.SaveSystem
{
    public interface ISaveSystem : IDisposable
    {
        ISaveableRegistrar Registrar { get; }
        SaveSystemEvent OnBeginSave { get; }
        SaveSystemEvent OnFinishSave { get; }
        SaveSystemEvent OnBeginLoad { get; }
        SaveSystemEvent OnFinishLoad { get; }
        SaveSystemEvent OnBeginDelete { get; }
        SaveSystemEvent OnFinishDelete { get; }
        /// <summary>
        /// The existence check reports through the callback instead of a return value, so callers
        /// must act on the answer inside that callback.
        /// </summary>
        void SaveFileExists(Action<bool> callback);
        /// <summary>
        /// Because the parameter is params, callers may pass any number of SaveType values,
        /// including none.
        /// </summary>
        void Save(params SaveType[] saveTypes);
        void SaveExcept(SaveType saveType);
        void SaveAll();
        void Load(params SaveType[] saveTypes);
        void LoadExcept(SaveType saveType);
        void LoadAll();
        void Delete(params SaveType[] saveTypes);
        void DeleteExcept(SaveType saveType);
        void DeleteAll();
        SaveSystemMemento CreateMemento();
        void ApplyMemento(SaveSystemMemento memento);
    }
}
