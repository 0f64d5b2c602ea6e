/*
 * Base for save strategies whose save, load, delete and existence checks report through callbacks,
 * holding the serialization method they share. Dispose follows the standard pattern, with a
 * virtual Dispose(bool) for subclasses to release resources.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SerializeMethods;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public abstract class BaseSaveStrategy : ISaveStrategy, IDisposable
    {
        public abstract void SaveFileExists(Action<CallbackData<bool>> callback);
        public abstract void Save(SType.SaveType saveType, IDictionary<string, object> map,
            Action<CallbackData<object>> callback);
        public abstract void Load(SType.SaveType saveType, IDictionary<string, System.Type> typeMap,
            Action<CallbackData<IDictionary<string, object>>> callback);
        public abstract void Delete(SType.SaveType saveType, Action<CallbackData<object>> callback);

        protected BaseSaveStrategy(ISerializeMethod saveMethod) {
            SaveMethod = saveMethod;
        }
        
        protected ISerializeMethod SaveMethod { get; private set; }

        protected virtual void Dispose(bool disposing) { }

        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        // -- Utilities

        /// <summary>
        /// Loads from an opened save stream and converts it into a key/value pair that match the provided key and type.
        /// </summary>
        protected Dictionary<string, object> LoadFromStream(Stream stream, IDictionary<string, Type> typeMap) {
            // The whole stream must deserialize to a string-keyed dictionary; anything else yields
            // null, which differs from the empty map returned when no keys match.
            if (!(SaveMethod.Load(stream, typeof(Dictionary<string, object>)) is Dictionary<string, object> data)) {
                return null;
            }
            
            var map = new Dictionary<string, object>();
            
            // Only keys listed in typeMap are read; keys absent from the data or holding null are
            // left out of the result rather than set to null.
            foreach (var key in typeMap.Keys) {
                data.TryGetValue(key, out var str);
                if (str == null) {
                    continue;
                }
                
                // Each stored value is turned back into text, encoded as UTF-8 and deserialized
                // again as the type typeMap names for that key, such as int for a version entry.
                using (var ms = new MemoryStream(Encoding.UTF8.GetBytes(str.ToString()))) {
                    map[key] = SaveMethod.Load(ms, typeMap[key]);
                }
            }

            return map;
        }
    }
}
