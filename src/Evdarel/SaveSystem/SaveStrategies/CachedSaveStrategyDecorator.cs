/*
 * Wraps another save strategy and merges overlapping save, load and delete requests for each save
 * type. Each request queues its callback, and only a request that finds its type idle reaches the
 * inner strategy. When that call reports back, every queued callback receives the same result. The
 * wrapper also records the last saved or loaded map in a metadata object. In single-save-file mode
 * it answers existence checks from that metadata, and it turns a delete into a save that keeps
 * only the option entries. Dispose passes through to the wrapped strategy.
 */
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities;
using JetBrains.Annotations;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evdarel.SaveSystem.SaveStrategies
{
    public class CachedSaveStrategyDecorator : ISingleSaveFileAwareStrategy
    {
        /// <summary>
        /// Keeps a busy flag and a pending-callback list for each save type. Entries are created
        /// lazily by SetSaveTypeBusy and CacheCallback, and queries on a type with no entry behave
        /// as idle with no callbacks.
        /// </summary>
        protected class OperationMap<T> : Dictionary<SaveType, Operation<T>>
        {
            public OperationMap()
            {
            }

            /// <summary>
            /// Leaves operation null when the type has no entry, which callers use as "nothing
            /// running, nothing queued".
            /// </summary>
            private Operation<T> TryGet(SaveType saveType)
            {
                Operation<T> operation;
                TryGetValue(saveType, out operation);

                return operation;
            }

            private Operation<T> GetOrCreate(SaveType saveType)
            {
                var operation = TryGet(saveType);

                if (operation == null)
                {
                    operation = new Operation<T>();
                    Add(saveType, operation);
                }

                return operation;
            }

            public bool IsSaveTypeBusy(SaveType saveType)
            {
                var operation = TryGet(saveType);

                return operation != null && operation.IsBusy;
            }

            public void SetSaveTypeBusy(SaveType saveType, bool isBusy)
            {
                var operation = GetOrCreate(saveType);
                operation.IsBusy = isBusy;
            }

            public void CacheCallback(SaveType saveType, Action<CallbackData<T>> callback)
            {
                var operation = GetOrCreate(saveType);
                operation.Callbacks.Add(callback);
            }

            public IList<Action<CallbackData<T>>> GetCallbacks(SaveType saveType)
            {
                var operation = TryGet(saveType);

                // A missing type yields a fresh empty list, so callers can iterate without a null
                // check. A present type yields the live list, which ClearCallbacks later empties.
                return operation == null ? new List<Action<CallbackData<T>>>() : operation.Callbacks;
            }

            public void ClearCallbacks(SaveType saveType)
            {
                var operation = TryGet(saveType);
                if (operation != null)
                {
                    operation.Callbacks.Clear();
                }
            }

            /// <summary>
            /// Removes every entry, dropping busy flags and queued callbacks for all save types at
            /// once.
            /// </summary>
            public void FreeAll()
            {
                this.Clear();
            }
        }

        /// <summary>
        /// Shared per-type state for one kind of request: whether an inner call is in flight and
        /// which callers wait for its result.
        /// </summary>
        protected class Operation<T>
        {
            public Operation()
            {
                Callbacks = new List<Action<CallbackData<T>>>();
            }

            public bool IsBusy { get; set; }

            public IList<Action<CallbackData<T>>> Callbacks { get; private set; }
        }

        private readonly ISaveStrategy _strategy;

        public CachedSaveStrategyDecorator(ISaveStrategy strategy)
        {
            _strategy = strategy;
            // The maps start empty, and LastData begins unset until a save succeeds or a load
            // completes.
            _metadata = new SaveMetadata();

            SaveOperations = new OperationMap<object>();
            DeleteOperations = new OperationMap<object>();
            LoadOperations = new OperationMap<IDictionary<string, object>>();
        }

        readonly ISaveMetadata _metadata;
        protected OperationMap<object> SaveOperations { get; private set; }
        protected OperationMap<object> DeleteOperations { get; private set; }
        protected OperationMap<IDictionary<string, object>> LoadOperations { get; private set; }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                _strategy.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The getter is private, so the mode is only set from outside; it switches existence
        /// checks and deletes onto the metadata-based paths below.
        /// </summary>
        public bool IsSingleSaveFile { private get; set; }

        public void SaveFileExists(Action<CallbackData<bool>> callback)
        {
            if (IsSingleSaveFile)
            {
                // In single-file mode the inner strategy is never asked, and the result is always
                // reported as Successful.
                callback(new CallbackData<bool>(ResultState.Successful, _metadata.ResultDataHasSaveGame));
            }
            else
            {
                _strategy.SaveFileExists(callback);
            }
        }

        public void Save(SaveType saveType, IDictionary<string, object> map, Action<CallbackData<object>> callback)
        {
            // Cache result callback to be called after instant save event.
            SaveOperations.CacheCallback(saveType, callback);


            // If save operation already running avoid multiple calls.
            if (SaveOperations.IsSaveTypeBusy(saveType))
            {
                // A request arriving while a save of this type is running is not forwarded. Its
                // map is dropped, and its queued callback receives the running save's result.
                return;
            }
            else
            {
                SaveOperations.SetSaveTypeBusy(saveType, true);
            }

            var localSaveType = saveType;
            var localMap = map;
            _strategy.Save(saveType, localMap, (data) =>
            {
                if (data.State == ResultState.Successful)
                {
                    // Only a successful save replaces LastData; a failed save leaves the
                    // previously recorded map in place.
                    _metadata.LastData = localMap;
                }

                OnGenericEvent(localSaveType, SaveOperations, data);
            });
        }

        public void Load(SaveType saveType, IDictionary<string, Type> typeMap, Action<CallbackData<IDictionary<string, object>>> callback)
        {
            // Cache callback to be called after instant load event
            LoadOperations.CacheCallback(saveType, callback);

            if (LoadOperations.IsSaveTypeBusy(saveType))
            {
                return;
            }
            else
            {
                LoadOperations.SetSaveTypeBusy(saveType, true);
            }

            var localSaveType = saveType;
            _strategy.Load(saveType, typeMap, (data) =>
            {
                // LastData is replaced whatever the result state, so a failed load that returns
                // null data clears it.
                _metadata.LastData = data.Data;
                OnGenericEvent(localSaveType, LoadOperations, data);
            });
        }

        public void Delete(SaveType saveType, Action<CallbackData<object>> callback)
        {
            // Cache result callback to be called after instant delete event.
            DeleteOperations.CacheCallback(saveType, callback);

            // If delete operation already running avoid multiple calls.
            if (DeleteOperations.IsSaveTypeBusy(saveType))
            {
                // As with Save, a delete arriving while one is running just waits for that
                // delete's result.
                return;
            }
            else
            {
                DeleteOperations.SetSaveTypeBusy(saveType, true);
            }

            var localSaveType = saveType;
            _strategy.Delete(saveType, (data) =>
            {
                if (IsSingleSaveFile)
                {
                    // The filter keeps keys whose text contains the Options marker. With no
                    // recorded LastData, keysToStrip is null and the delete completes normally
                    // below.
                    var keysToStrip = _metadata.LastData?.Keys.Where(x => x.Contains(SpecialSaveTypes.Options));
                    if (keysToStrip != null)
                    {
                        var strippedMap = new Dictionary<string, object>();
                        keysToStrip.ForEach((key) => strippedMap.Add(key, _metadata.LastData[key]));

                        _metadata.LastData = strippedMap;

                        // Marks saves of this type idle so a later Save reaches the inner
                        // strategy. The save below goes straight to the strategy rather than
                        // through the Save queue, so callbacks queued there are not run by it.
                        SaveOperations.SetSaveTypeBusy(saveType, false);
                        _strategy.Save(saveType, strippedMap, (d) =>
                        {
                            // Delete callbacks receive the delete's own result data, not the
                            // result of the follow-up save.
                            OnGenericEvent(localSaveType, DeleteOperations, data);
                        });
                        return;
                    }
                }

                OnGenericEvent(localSaveType, DeleteOperations, data);
            });
        }

        /// <summary>
        /// The queue is cleared and the type freed before callbacks run; a callback that starts a
        /// new request of the same kind during this loop starts a new call of its own.
        /// </summary>
        private void OnGenericEvent<T>(SaveType saveType, OperationMap<T> map, CallbackData<T> data)
        {
            // The list is copied first because GetCallbacks returns the live list that the next
            // line empties.
            var callbacks = map.GetCallbacks(saveType).ToList();
            map.ClearCallbacks(saveType);
            map.SetSaveTypeBusy(saveType, false);
            callbacks.ForEach((callback) => callback(data));
        }
    }
}
