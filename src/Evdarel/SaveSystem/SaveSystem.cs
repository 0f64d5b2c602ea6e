using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using Evdarel.SaveSystem.Events;
using Evdarel.SaveSystem.Registrar;
using Evdarel.SaveSystem.SaveStrategies;
using Evdarel.SaveSystem.SerializeMethods;
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities;
using Evdarel.Utilities.ReflectionExtended;
using UnityEngine;

namespace Evdarel.SaveSystem
{
    public class SaveSystem : ISaveSystem
    {
        /// <summary>
        /// Collects per-save-type result states so that several asynchronous strategy callbacks can
        /// be merged into one finish event.
        /// </summary>
        private struct CallbackCounter
        {
            /// <summary>
            /// The list is a reference type, so copies of this struct still share the collected
            /// states.
            /// </summary>
            readonly IList<ResultState> _states;
            private readonly int _maxCount;

            public CallbackCounter(int maxCount) : this()
            {
                _maxCount = maxCount;
                _states = new System.Collections.Generic.List<ResultState>();
            }

            /// <summary>
            /// The callback count.
            /// </summary>
            public int Count
            {
                get { return _states.Count; }
            }

            public bool IsSuccessful
            {
                get { return _states.All(state => state == ResultState.Successful); }
            }

            public bool HasNonExistent
            {
                get { return _states.Any(state => state == ResultState.NonExistent); }
            }

            public bool HasCorrupt
            {
                get { return _states.Any(state => state == ResultState.Corrupt); }
            }

            /// <summary>
            /// Indicates whether the callback count has reached the maximum count.
            /// </summary>
            public bool ReachedMaxCount
            {
                // Uses >= rather than ==, so extra results after the maximum also count as
                // reaching it.
                get { return Count >= _maxCount; }
            }

            /// <summary>
            /// Adds another callback result state to the counter.
            /// </summary>
            public void AddResultState(ResultState state)
            {
                _states.Add(state);
            }
        }

        protected class LoadMemberData
        {
            public ISaveable Saveable;
            public MemberInfo MemberInfo;
            public MethodInfo MigrateMethodInfo;
        }

        /// <summary>
        /// The constant save key prefix. Files will be saved using this string identifier.
        /// </summary>
        private const string _saveKeyPrefix = "Evdarel";

        /// <summary>
        /// The meta data associated with the save.
        /// </summary>
        private SaveMetaData _saveMetaData;

        private const string MessageLogTemplate = "[SaveSystem] {0}";

        private const string ErrorLogTemplate = "[SaveSystem] Error {0}\nStackTrace:\n{1}";

        /// <summary>
        /// Event handler that is called when <see cref="OnBeginSave"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnBeginSaveHandler;

        /// <summary>
        /// Event handler that is called when <see cref="OnFinishSave"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnFinishSaveHandler;

        /// <summary>
        /// Event handler that is called when <see cref="OnBeginLoad"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnBeginLoadHandler;

        /// <summary>
        /// Event handler that is called when <see cref="OnFinishLoad"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnFinishLoadHandler;

        /// <summary>
        /// Event handler that is called when <see cref="OnBeginDelete"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnBeginDeleteHandler;

        /// <summary>
        /// Event handler that is called when <see cref="OnFinishDelete"/> is dispatched in order to subscribe debug events.
        /// </summary>
        private EventHandler<SaveSystemEventArgs> OnFinishDeleteHandler;

        /// <summary>
        /// Constructs a new save system. This constructor is used internally by the public constructor and copy factory methods.
        /// </summary>
        /// <param name="registrar">The registrar used when serializing objects.</param>
        /// <param name="strategy">The strategy used when determining where/how to serialize data.</param>
        /// <param name="saveMetaData">The save meta data, which is expected to be non-null.</param>
        protected SaveSystem(ISaveableRegistrar registrar, ISaveStrategy strategy, SaveMetaData saveMetaData)
        {
            OnBeginSave = new SaveSystemEvent();
            OnFinishSave = new SaveSystemEvent();
            OnBeginLoad = new SaveSystemEvent();
            OnFinishLoad = new SaveSystemEvent();
            OnBeginDelete = new SaveSystemEvent();
            OnFinishDelete = new SaveSystemEvent();

            // The registrar must be non-null here, because RegisterSaveable is called on it below.
            _saveMetaData = saveMetaData;
            Registrar = registrar;
            SaveStrategy = strategy;

            // The meta data is registered under its own special save type, so it is saved, loaded
            // and deleted like any other registered object. Its load carries the per-save-type
            // versions that migration compares.
            Registrar.RegisterSaveable(SpecialSaveTypes.MetaInformation, _saveMetaData);
        }

        /// <summary>
        /// Construct a new save system that uses a PlayerPrefsStrategy and a JsonSerializer.
        /// </summary>
        /// <param name="registrar">The strategy associated with which specific objects to save.</param>
        public SaveSystem(ISaveableRegistrar registrar) : this(registrar,
            new PlayerPrefsStrategy(SaveKeyPrefix, new JsonSerializer()))
        {
        }

        /// <summary>
        /// Starts with fresh meta data, so stored per-type versions come from loading the meta
        /// information save type.
        /// </summary>
        public SaveSystem(ISaveableRegistrar registrar, ISaveStrategy strategy) : this(registrar, strategy,
            new SaveMetaData())
        {
        }

        /// <summary>
        /// Gets the registrar, containing the save system objects.
        /// </summary>
        public ISaveableRegistrar Registrar { get; private set; }

        /// <summary>
        /// The event that is dispatched before any saving processes have begun.
        /// </summary>
        public SaveSystemEvent OnBeginSave { get; private set; }

        /// <summary>
        /// The event that is dispatched after the save process has completed.
        /// </summary>
        public SaveSystemEvent OnFinishSave { get; private set; }

        /// <summary>
        /// The event that is dispatched before any loading processes have begun.
        /// </summary>
        public SaveSystemEvent OnBeginLoad { get; private set; }

        /// <summary>
        /// The event that is dispatched after the load process has completed.
        /// </summary>
        public SaveSystemEvent OnFinishLoad { get; private set; }

        /// <summary>
        /// The event that is dispatched before the deleting process has begun.
        /// </summary>
        public SaveSystemEvent OnBeginDelete { get; private set; }

        /// <summary>
        /// The event that is dispatched after the deleting process has completed.
        /// </summary>
        public SaveSystemEvent OnFinishDelete { get; private set; }

        /// <summary>
        /// The strategy used to serialize the dictionary data.
        /// </summary>
        protected ISaveStrategy SaveStrategy { get; private set; }

        /// <summary>
        /// The constant save key prefix. Files will be saved using this string identifier. This value should be some sort of constant.
        /// </summary>
        protected static string SaveKeyPrefix => _saveKeyPrefix;

        /// <summary>
        /// Allows this object to garbage collect as a result of destroying/discarding this object.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // The save strategy is disposed only on an explicit dispose, not from a finalizer
            // path.
            if (disposing)
            {
                SaveStrategy.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Checks to see if the save file exists.
        /// </summary>
        public void SaveFileExists(Action<bool> callback)
        {
            // Copies the callback into a local so that the lambda captures it.
            var localCallback = callback;

            SaveStrategy.SaveFileExists(data => { OnSaveFileExists(data, localCallback); });
        }

        protected void OnSaveFileExists(CallbackData<bool> data, Action<bool> callback)
        {
            // Any unsuccessful check is reported as false rather than as an error.
            callback.Invoke(data.State == ResultState.Successful && data.Data);
        }

        /// <summary>
        /// Saves using the provided data.
        /// </summary>
        public virtual void Save(params SaveType[] saveTypes)
        {
            // The counter expects one strategy callback per requested save type. Duplicate save
            // types each count separately.
            var counter = new CallbackCounter(saveTypes.Length);

            var localsaveTypes = saveTypes;

            InvokeMethodWithDefaultExceptionHandling(() =>
                saveTypes.ForEach(st => Save(st,
                    state => ProcessCounter(state, ref counter, OnFinishSave, localsaveTypes))),
                OnBeginSave, OnFinishSave, localsaveTypes);
        }

        /// <summary>
        /// Saves all the objects in the save system registrar, except those of the provided save type.
        /// </summary>
        public virtual void SaveExcept(SaveType saveType)
        {
            // Compares with Equals, so every registered save type equal to the argument is
            // excluded.
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.Where(x => !x.Equals(saveType)).ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                registeredSaveTypes.ForEach(st => Save(st,
                    state => ProcessCounter(state, ref counter, OnFinishSave, registeredSaveTypes))),
                OnBeginSave, OnFinishSave, registeredSaveTypes);
        }

        /// <summary>
        /// Saves all the objects in the save system registrar.
        /// </summary>
        public virtual void SaveAll()
        {
            // The array sets the expected callback count. The loop reads the registrar again, so
            // both must hold the same number of save types for the finish event to fire.
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                Registrar.RegisteredSaveTypes.ForEach(st => Save(st,
                    state => ProcessCounter(state, ref counter, OnFinishSave, registeredSaveTypes))),
                OnBeginSave, OnFinishSave, registeredSaveTypes);
        }

        /// <summary>
        /// Before-save hooks run before values are read, so they can prepare state that is then
        /// captured. After-save hooks run only once the strategy reports back, whatever the result.
        /// </summary>
        private void Save(SaveType saveType, Action<ResultState> callback)
        {
            var metaObjects = Registrar.GetMetaObjectsOfSaveType(saveType);

            // invoke before save methods
            InvokeBeforeSaveMethods(metaObjects);

            // reflect data
            var targetDict = new Dictionary<string, object>();
            ReflectSaveableDictFromMetaObjects(metaObjects, targetDict);

            // The dictionary holds the current member values, read at call time before the
            // strategy stores them.
            SaveStrategy.Save(saveType, targetDict, result =>
            {
                // invoke after save methods
                InvokeAfterSaveMethods(metaObjects);

                callback(result.State);
            });
        }

        /// <summary>
        /// Loads the provided save types.
        /// </summary>
        public virtual void Load(params SaveType[] saveTypes)
        {
            var counter = new CallbackCounter(saveTypes.Length);

            var localSaveTypes = saveTypes;

            InvokeMethodWithDefaultExceptionHandling(() =>
                saveTypes.ForEach(st => Load(st,
                    state => ProcessCounter(state, ref counter, OnFinishLoad, localSaveTypes))), OnBeginLoad,
                OnFinishLoad, localSaveTypes);
        }

        /// <summary>
        /// Loads everything that is registered in the registrar, except that which is specified. This is useful if data is
        /// different per save file, such as in-game level scenes.
        /// </summary>
        public virtual void LoadExcept(SaveType saveType)
        {
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.Where(x => !x.Equals(saveType)).ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                    registeredSaveTypes.ForEach(st => Load(st,
                        state => ProcessCounter(state, ref counter, OnFinishLoad, registeredSaveTypes))), OnBeginLoad,
                OnFinishLoad, registeredSaveTypes);
        }

        /// <summary>
        /// Loads everything registered.
        /// </summary>
        public virtual void LoadAll()
        {
            // The ordered array is used for the expected count and the event arguments, while the
            // loads themselves run in the registrar's order.
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.OrderByDescending(type => type.Identifier)
                .ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                    Registrar.RegisteredSaveTypes.ForEach(st => Load(st,
                        state => ProcessCounter(state, ref counter, OnFinishLoad, registeredSaveTypes))), OnBeginLoad,
                OnFinishLoad, registeredSaveTypes);
        }

        private void Load(SaveType saveType, Action<ResultState> callback)
        {
            var metaObjects = Registrar.GetMetaObjectsOfSaveType(saveType);

            // Reflect out meta objects
            IList<Pair<ISaveable, MethodInfo>> beforeLoadMethods;
            IList<Pair<ISaveable, MethodInfo>> afterLoadMethods;
            IDictionary<string, Type> typeMap;
            IDictionary<string, LoadMemberData> memberMap;
            ReflectLoadDatafromMetaObjects(metaObjects, out beforeLoadMethods, out afterLoadMethods,
                out typeMap, out memberMap);

            // Load out the data
            SaveStrategy.Load(saveType, typeMap,
                data => { LoadCallback(data, saveType, beforeLoadMethods, afterLoadMethods, memberMap, callback); });
        }

        protected void LoadCallback(CallbackData<IDictionary<string, object>> data, SaveType saveType,
            IEnumerable<Pair<ISaveable, MethodInfo>> beforeLoadMethods,
            IEnumerable<Pair<ISaveable, MethodInfo>> afterLoadMethods, IDictionary<string, LoadMemberData> memberMap,
            Action<ResultState> callback)
        {
            // A failed load returns its state at once, so no hooks run and no members change.
            if (data.State != ResultState.Successful)
            {
                callback.Invoke(data.State);
                return;
            }

            var valueDictionary = data.Data;
            // A successful load with no dictionary counts as success, and no before-load or
            // after-load hooks run.
            if (valueDictionary == null)
            {
                callback.Invoke(ResultState.Successful);
                return;
            }

            // invoke before load methods
            beforeLoadMethods.ForEach(x => x.Second.Invoke(x.First, new object[] { }));

            // populate objects with data
            var storedVersion = _saveMetaData.GetVersionOfSaveType(saveType);
            foreach (var key in memberMap.Keys)
            {
                var memberInfo = memberMap[key].MemberInfo;

                valueDictionary.TryGetValue(key, out var value);

                // Keys missing from the loaded data, and keys stored as null, are skipped, so
                // those members keep their current values.
                if (value == null) continue;

                // Migrate if necessary
                if (storedVersion != _saveMetaData.LatestSaveVersion)
                {
                    var migrate = memberMap[key].MigrateMethodInfo;
                    if (migrate != null)
                    {
                        // The migrate method receives the member and its loaded value, the stored
                        // version and the latest version, and must return a MigrationData. Its
                        // value and member replace the loaded ones, so a migration can move data
                        // to a different member.
                        var migrationData = migrate.Invoke(memberMap[key].Saveable, new object[]
                                {
                                    new MigrationData(memberMap[key].MemberInfo, value),
                                    storedVersion,
                                    _saveMetaData.LatestSaveVersion
                                }) as
                            MigrationData;

                        value = migrationData.Value;
                        memberInfo = migrationData.MemberInfo;
                    }

                    // This marks the whole save type as being at the latest version, and it runs
                    // as soon as the first member with a value is processed.
                    _saveMetaData.SetVersionOfSaveTypeToLatest(saveType);
                }

                // Set the value
                ReflectionUtils.SetValueOfPropertyOrField(memberInfo, memberMap[key].Saveable, value);
            }

            // Invoke after load methods
            afterLoadMethods.ForEach(x => x.Second.Invoke(x.First, new object[] { }));

            callback.Invoke(ResultState.Successful);
        }

        /// <summary>
        /// Deletes the saved files from the provided specification.
        /// </summary>
        public virtual void Delete(params SaveType[] saveTypes)
        {
            var counter = new CallbackCounter(saveTypes.Length);

            var localSaveTypes = saveTypes;

            InvokeMethodWithDefaultExceptionHandling(() =>
                    saveTypes.ForEach(st => Delete(st,
                        state => ProcessCounter(state, ref counter, OnFinishDelete, localSaveTypes))),
                OnBeginDelete,
                OnFinishDelete, localSaveTypes);
        }

        /// <summary>
        /// Deletes the saved files from the provided specification, with the exception of the provided save key. This allows
        /// for deleting all save data, excepting for character-select data.
        /// </summary>
        public virtual void DeleteExcept(SaveType saveType)
        {
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.Where(x => !x.Equals(saveType)).ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                    registeredSaveTypes.ForEach(st => Delete(st,
                        state => ProcessCounter(state, ref counter, OnFinishDelete, registeredSaveTypes))),
                OnBeginDelete,
                OnFinishDelete, registeredSaveTypes);
        }

        /// <summary>
        /// Deletes the saved files of all registered save types.
        /// </summary>
        public virtual void DeleteAll()
        {
            var registeredSaveTypes = Registrar.RegisteredSaveTypes.ToArray();
            var counter = new CallbackCounter(registeredSaveTypes.Length);

            InvokeMethodWithDefaultExceptionHandling(() =>
                    registeredSaveTypes.ForEach(st => Delete(st,
                        state => ProcessCounter(state, ref counter, OnFinishDelete, registeredSaveTypes))),
                OnBeginDelete,
                OnFinishDelete, registeredSaveTypes);
        }

        /// <summary>
        /// Before-delete hooks run before the strategy deletes. After-delete hooks run in the
        /// strategy callback, whether or not the delete succeeded.
        /// </summary>
        private void Delete(SaveType saveType, Action<ResultState> callback)
        {
            var metaObjects = Registrar.GetMetaObjectsOfSaveType(saveType);

            // invoke before delete methods
            InvokeBeforeDeleteMethods(metaObjects);

            SaveStrategy.Delete(saveType, result =>
            {
                // invoke after delete methods
                InvokeAfterDeleteMethods(metaObjects);

                callback(result.State);
            });
        }

        /// <summary>
        /// Creates a memento object which can be applied to objects of the same type.
        /// </summary>
        public SaveSystemMemento CreateMemento()
        {
            // The memento holds references to this instance's meta data, registrar and events, not
            // copies.
            return new SaveSystemMemento(_saveMetaData, Registrar, OnBeginSave, OnFinishSave, OnBeginLoad,
                OnFinishLoad, OnBeginDelete, OnFinishDelete);
        }

        /// <summary>
        /// Applies the provided memento onto this save system.
        /// </summary>
        /// <param name="memento"></param>
        public void ApplyMemento(SaveSystemMemento memento)
        {
            // A null memento leaves this instance unchanged.
            if (memento == null) return;

            // Meta data and registrar are replaced by reference. The memento's event subscriptions
            // are copied into this instance's existing event objects, so references other code
            // holds to these events remain valid.
            _saveMetaData = memento.SaveMetaData;
            Registrar = memento.Registrar;

            memento.OnBeginSave.CopyInto(OnBeginSave);
            memento.OnBeginLoad.CopyInto(OnBeginLoad);
            memento.OnBeginDelete.CopyInto(OnBeginDelete);
            memento.OnFinishSave.CopyInto(OnFinishSave);
            memento.OnFinishLoad.CopyInto(OnFinishLoad);
            memento.OnFinishDelete.CopyInto(OnFinishDelete);
        }

        /// <summary>
        /// Determines how to handle an incoming resultState based on the current condition of the save system.
        /// </summary>
        /// <param name="state">The incoming state.</param>
        /// <param name="counter">The counter to modify.</param>
        /// <param name="callback">The callback to invoke back when the counter has reached its max count.</param>
        /// <param name="saveTypes">The save types currently being executed.</param>
        private void ProcessCounter(ResultState state, ref CallbackCounter counter, SaveSystemEvent callback,
            SaveType[] saveTypes)
        {
            // The aggregate event fires only once the number of results reaches the count given to
            // the counter. With a count of zero it never fires, because no callback ever arrives.
            counter.AddResultState(state);

            if (!counter.ReachedMaxCount) return;

            // Priority when merging results: Corrupt over NonExistent over any other failure,
            // which is reported as AggregatedError. For example, results {Successful, NonExistent,
            // Corrupt} give Corrupt, and {Successful, Successful} give Successful.
            var resultState = ResultState.Successful;

            // Track SaveSystem state
            if (counter.HasCorrupt)
            {
                resultState = ResultState.Corrupt;
            }
            else if (counter.HasNonExistent)
            {
                resultState = ResultState.NonExistent;
            }
            else if (!counter.IsSuccessful)
            {
                resultState = ResultState.AggregatedError;
            }

            callback.Invoke(new SaveSystemEventArgs(resultState, saveTypes, null));
        }

        /// <summary>
        /// Reflects save data out of an object and into a dictionary.
        /// </summary>
        protected void ReflectSaveableDictFromMetaObjects(IList<SaveableObjectMetadata> metaObjects,
            IDictionary<string, object> targetDictionary, string keyPrefix = "")
        {
            // Keys must be unique across all objects of the save type. Dictionary.Add throws on a
            // duplicate key, and that exception ends up in the ExceptionThrown finish event.
            metaObjects.ForEach(metaObject =>
                metaObject.ConcatFieldsAndProperties().ForEach(memberInfo =>
                    targetDictionary.Add(keyPrefix + BuildKey(metaObject, memberInfo.Name),
                        ReflectionUtils.GetValueOfPropertyOrField(memberInfo, metaObject.Saveable))));
        }

        protected void ReflectLoadDatafromMetaObjects(IList<SaveableObjectMetadata> metaObjects,
            out IList<Pair<ISaveable, MethodInfo>> beforeLoadMethods,
            out IList<Pair<ISaveable, MethodInfo>> afterLoadMethods,
            out IDictionary<string, Type> typeMap, out IDictionary<string, LoadMemberData> memberMap)
        {
            beforeLoadMethods = new List<Pair<ISaveable, MethodInfo>>();
            afterLoadMethods = new List<Pair<ISaveable, MethodInfo>>();

            typeMap = new Dictionary<string, Type>();
            memberMap = new Dictionary<string, LoadMemberData>();

            foreach (var metaObject in metaObjects)
            {
                if (metaObject.BeforeLoadMethod != null)
                    beforeLoadMethods.Add(Pair.Create(metaObject.Saveable, metaObject.BeforeLoadMethod));

                if (metaObject.AfterLoadMethod != null)
                    afterLoadMethods.Add(Pair.Create(metaObject.Saveable, metaObject.AfterLoadMethod));

                foreach (var memberInfo in metaObject.ConcatFieldsAndProperties())
                {
                    var key = BuildKey(metaObject, memberInfo.Name);
                    // Type map and member map share keys, so the strategy can deserialize each
                    // value to the member's declared type, and the result can be mapped back to
                    // the member.
                    typeMap.Add(key, ReflectionUtils.GetTypeOfPropertyOrField(memberInfo));
                    memberMap.Add(key, new LoadMemberData
                    {
                        Saveable = metaObject.Saveable,
                        MemberInfo = memberInfo,
                        MigrateMethodInfo = metaObject.MigrateMethod
                    });
                }
            }
        }

        /// <summary>
        /// The begin event is always raised with Successful before the work starts. If the work
        /// throws synchronously, the finish event is raised with ExceptionThrown and the exception.
        /// Any per-type callbacks that already arrived still count toward the counter.
        /// </summary>
        protected void InvokeMethodWithDefaultExceptionHandling(Action action, SaveSystemEvent beforeEvent,
            SaveSystemEvent afterEvent, SaveType[] saveTypes)
        {
            // Listeners of the begin event run before any before-save, before-load or
            // before-delete hooks.
            beforeEvent.Invoke(new SaveSystemEventArgs(ResultState.Successful, saveTypes, null));

            try
            {
                action.Invoke();
            }
            catch (Exception e)
            {
                afterEvent.Invoke(new SaveSystemEventArgs(ResultState.ExceptionThrown, saveTypes, e));
            }
        }

        /// <summary>
        /// Builds a unique string key for the saveable and memberInfo.
        /// Format: {saveableUID}.{classFullName}.{memberInfoName}
        /// </summary>
        private static string BuildKey(SaveableObjectMetadata metaObject, string memberName)
        {
            var attrKey = new StringBuilder();
            attrKey.Append(metaObject.Saveable.UniqueIdentifier);
            attrKey.Append(".");
            attrKey.Append(metaObject.FullClassName);
            attrKey.Append(".");
            attrKey.Append(memberName);
            return attrKey.ToString();
        }

        /// <summary>
        /// Example: a save type whose identifier is "Level" gives "Level.".
        /// </summary>
        protected static string CreateSingleFileKeyPrefix(SaveType saveType)
        {
            return saveType.Identifier + ".";
        }

        protected void LogError(Exception e)
        {
            Debug.LogError(string.Format(ErrorLogTemplate, e, e.StackTrace), null);
        }

        protected void LogMessage(string message)
        {
        }

        #region Invoke Callbacks

        protected void InvokeBeforeSaveMethods(IEnumerable<SaveableObjectMetadata> metaObjects)
        {
            metaObjects.ForEach(metaObject => InvokeGeneric(metaObject.Saveable, metaObject.BeforeSaveMethod));
        }

        protected void InvokeAfterSaveMethods(IEnumerable<SaveableObjectMetadata> metaObjects)
        {
            metaObjects.ForEach(metaObject => InvokeGeneric(metaObject.Saveable, metaObject.AfterSaveMethod));
        }

        protected void InvokeBeforeDeleteMethods(IEnumerable<SaveableObjectMetadata> metaObjects)
        {
            metaObjects.ForEach(metaObject => InvokeGeneric(metaObject.Saveable, metaObject.BeforeDeleteMethod));
        }

        protected void InvokeAfterDeleteMethods(IEnumerable<SaveableObjectMetadata> metaObjects)
        {
            metaObjects.ForEach(metaObject => InvokeGeneric(metaObject.Saveable, metaObject.AfterDeleteMethod));
        }

        #endregion

        /// <summary>
        /// A null method means the hook is not defined, and it is silently skipped.
        /// </summary>
        private void InvokeGeneric(object target, MethodInfo methodInfo, params object[] args)
        {
            if (methodInfo != null)
            {
                methodInfo.Invoke(target, args);
            }
        }

        /// <summary>
        /// Calls to this method are compiled only when DEBUG is defined.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void SubscribeDebugEvents()
        {
            OnBeginSaveHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnBeginSave");
            OnFinishSaveHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnFinishSave");

            OnBeginLoadHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnBeginLoad");
            OnFinishLoadHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnFinishLoad");

            OnBeginDeleteHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnBeginDelete");
            OnFinishDeleteHandler = (sender, args) => GenericEventSubscriber(sender, args, "OnFinishDelete");

            OnBeginSave.Subscribe(OnBeginSaveHandler);
            OnFinishSave.Subscribe(OnFinishSaveHandler);

            OnBeginLoad.Subscribe(OnBeginLoadHandler);
            OnFinishLoad.Subscribe(OnFinishLoadHandler);

            OnBeginDelete.Subscribe(OnBeginDeleteHandler);
            OnFinishDelete.Subscribe(OnFinishDeleteHandler);
        }

        /// <summary>
        /// Handlers are kept in fields so that the same delegate instances can be unsubscribed.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void UnsubscribeDebugEvents()
        {
            OnBeginSave.Unsubscribe(OnBeginSaveHandler);
            OnFinishSave.Unsubscribe(OnFinishSaveHandler);

            OnBeginLoad.Unsubscribe(OnBeginLoadHandler);
            OnFinishLoad.Unsubscribe(OnFinishLoadHandler);

            OnBeginDelete.Unsubscribe(OnBeginDeleteHandler);
            OnFinishDelete.Unsubscribe(OnFinishDeleteHandler);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GenericEventSubscriber(object sender, SaveSystemEventArgs args, string eventName)
        {
            // Errors are logged only for failed states that carry an exception. Every other state
            // goes to the message log.
            if (args.State != ResultState.Successful && args.Error != null)
            {
                LogError(args.Error);
            }
            else
            {
                var methodName = "unknown-method-name";
                LogMessage(string.Format("{0}: {1}: {2}", args.State.ToString(), eventName, methodName));
            }
        }
    }
}
