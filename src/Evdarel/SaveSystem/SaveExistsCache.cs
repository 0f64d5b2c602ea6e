/*
 * Holds an optional cached answer to whether a save file exists. The answer is set from outside
 * through the write-only Cache property and cleared by InvalidateCache. Exists answers from the
 * cached value when there is one, and otherwise hands the callback to the save system; nothing
 * here fills the cache on a miss.
 */
using Evdarel.Utilities;
using System;

namespace Evdarel.SaveSystem
{
    public class SaveExistsCache
    {
        private readonly ISaveSystem _saveSystem;
        private Ref<bool> _saveFileExistsCached;

        public SaveExistsCache(ISaveSystem saveSystem)
        {
            _saveSystem = saveSystem;
        }

        public bool Cache
        {
            set
            {
                _saveFileExistsCached = new Ref<bool>(value);
            }
        }

        public void InvalidateCache()
        {
            _saveFileExistsCached = null;
        }

        public void CacheData()
        {
            Exists((b) => { });
        }

        public void Exists(Action<bool> callback)
        {
            // A null reference marks the cache as empty, so a cached false is still answered
            // locally.
            if (_saveFileExistsCached == null)
            {
                var wr = callback;
                _saveSystem.SaveFileExists(wr);
            }
            else
            {
                callback(_saveFileExistsCached);
            }
        }
    }
}
