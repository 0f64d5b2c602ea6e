/*
 * ISaveStrategy is the storage backend contract. Save, Load and Delete each take a SaveType, and
 * every operation reports through a CallbackData callback. Load also receives a string-to-Type map
 * alongside the SaveType.
 */
using System;
using System.Collections.Generic;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SType;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public interface ISaveStrategy : IDisposable
    {
        void SaveFileExists(Action<CallbackData<bool>> callback);
        void Save(SaveType saveType, IDictionary<string, object> map, Action<CallbackData<object>> callback);
        void Load(SaveType saveType, IDictionary<string, Type> typeMap, Action<CallbackData<IDictionary<string, object>>> callback);
        void Delete(SaveType saveType, Action<CallbackData<object>> callback);
    }
}
