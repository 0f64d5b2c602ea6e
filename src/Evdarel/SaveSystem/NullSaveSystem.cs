/*
 * Implements ISaveSystem with save, load and delete operations that do nothing and touch no
 * storage. The constructor keeps the given registrar and creates six fresh events, and nothing in
 * this class ever raises them, so their subscribers are never called. SaveFileExists never calls
 * its callback, so code waiting on that callback never continues. CreateMemento returns a memento
 * whose eight arguments are all null, and ApplyMemento ignores whatever it is given.
 */
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;
using System;
using Evdarel.SaveSystem.SType;

namespace Evdarel.SaveSystem
{
    public class NullSaveSystem : ISaveSystem, IDisposable
    {
        public NullSaveSystem(ISaveableRegistrar registrar) {
            Registrar = registrar;
            OnBeginSave = new SaveSystemEvent();
            OnFinishSave = new SaveSystemEvent();
            OnBeginLoad = new SaveSystemEvent();
            OnFinishLoad = new SaveSystemEvent();
            OnBeginDelete = new SaveSystemEvent();
            OnFinishDelete = new SaveSystemEvent();
        }

        public ISaveableRegistrar Registrar {get; private set; }

        public SaveSystemEvent OnBeginSave { get; private set; }
        public SaveSystemEvent OnFinishSave { get; private set; }
        public SaveSystemEvent OnBeginLoad { get; private set; }
        public SaveSystemEvent OnFinishLoad { get; private set; }
        public SaveSystemEvent OnBeginDelete { get; private set; }
        public SaveSystemEvent OnFinishDelete { get; private set; }

        public void Dispose() {}

        public void SaveFileExists(Action<bool> callback) {}
        public void Save(params SaveType[] saveTypes) {}
        public void SaveExcept(SaveType saveType) {}
        public void SaveAll() {}
        public void Load(params SaveType[] saveTypes) {}
        public void LoadExcept(SaveType saveType) {}
        public void LoadAll() {}
        public void Delete(params SaveType[] saveTypes) {}
        public void DeleteExcept(SaveType saveType) {}
        public void DeleteAll() {}

        public SaveSystemMemento CreateMemento() {
            return new SaveSystemMemento(null, null, null, null, null, null, null, null);
        }

        public void ApplyMemento(SaveSystemMemento memento) {}
    }
}
