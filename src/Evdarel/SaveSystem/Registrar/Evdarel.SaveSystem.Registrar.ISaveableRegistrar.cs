/*
 * ISaveableRegistrar tracks which ISaveable objects are registered under each SaveType. It returns
 * SaveableObjectMetadata lists looked up either by SaveType or by saveable.
 */
using System.Collections.Generic;
using Evdarel.SaveSystem.SType;

namespace Evdarel.SaveSystem.Registrar
{
    public interface ISaveableRegistrar
    {
        IList<SaveType> RegisteredSaveTypes { get; }
        void RegisterSaveable(SaveType saveType, ISaveable saveable);
        void UnregisterSaveable(SaveType saveType, ISaveable saveable);
        IList<SaveableObjectMetadata> GetMetaObjectsOfSaveType(SaveType saveType);
        IList<SaveableObjectMetadata> GetMetaObjectsOfSaveable(ISaveable saveable);
    }
}
