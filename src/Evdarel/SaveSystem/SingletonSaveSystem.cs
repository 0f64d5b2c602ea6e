/*
 * Holds one process-wide save system, which the platform factory creates on first access. Disable
 * swaps in a NullSaveSystem sharing the same registrar and parks the real instance, and Enable
 * restores it. Reinitialize builds a fresh instance and carries over save-system state and
 * initial-load subscribers through mementos. OnNextSave forwards to the instance only when it is a
 * SaveSystemDecorator, so subscriptions made while disabled are ignored.
 */
using System;
using Evdarel.SaveSystem.Registrar;

namespace Evdarel.SaveSystem
{
    public static class SingletonSaveSystem
    {
        public static ISaveSystem Instance
        {
            get { return _instance ?? (_instance = SaveSystemPlatformFactory.Create()); }
        }

        #region Platform Dependency

        private static ISaveSystem _instance;

        private static ISaveSystem _instanceCopy;

        /// <summary>
        /// Goes through Instance, so subscribing to OnNextSave also creates the singleton if it
        /// does not exist yet.
        /// </summary>
        private static SaveSystemDecorator DecoratorInstance
        {
            get { return Instance as SaveSystemDecorator; }
        }


        public static event Func<SType.SaveType[], bool> OnNextSave
        {
            add
            {
                var instance = DecoratorInstance;
                if (instance != null)
                {
                    instance.OnNextSave += value;
                }
            }
            remove
            {
                var instance = DecoratorInstance;
                if (instance != null)
                {
                    instance.OnNextSave -= value;
                }
            }
        }

        public static void Reinitialize()
        {
            // When disabled, the real instance is restored first so its mementos are taken instead
            // of the null system's; the rebuilt system ends up enabled.
            if (_instance is NullSaveSystem && _instanceCopy != null)
            {
                _instance = _instanceCopy;
            }

            // Reads _instance directly, without Instance's lazy creation, so the singleton must
            // already exist.
            var saveMemento = _instance.CreateMemento();

            InitialLoadAwareSaveSystemMemento initialLoadMemento = null;
            var initlaLoadAware = _instance as IInitialLoadAwareSaveSystem;
            if (initlaLoadAware != null)
            {
                initialLoadMemento = initlaLoadAware.CreateLoadAwareMemento();
            }

            _instance.Dispose();
            _instance = null;
            if (_instanceCopy != null)
            {
                _instanceCopy.Dispose();
            }

            _instanceCopy = null;

            // The new instance comes from the factory, so its type and its initial-load flag start
            // fresh.
            _instance = SaveSystemPlatformFactory.Create();
            _instance.ApplyMemento(saveMemento);

            initlaLoadAware = _instance as IInitialLoadAwareSaveSystem;
            var isInitialLoadAware = initlaLoadAware != null && initialLoadMemento != null;
            if (isInitialLoadAware)
            {
                initlaLoadAware.ApplyLoadAwareMemento(initialLoadMemento);
            }
        }

        public static void Disable()
        {
            // Repeated Disable calls do nothing, which keeps the originally parked instance.
            if (_instance == null || _instanceCopy != null)
            {
                return;
            }

            _instanceCopy = _instance;
            _instance = new NullSaveSystem(_instanceCopy.Registrar);
        }

        public static void Enable()
        {
            if (_instanceCopy == null)
            {
                return;
            }

            if (_instance != null)
            {
                // Disposes the NullSaveSystem that stood in while disabled.
                _instance.Dispose();
            }

            _instance = null;
            _instance = _instanceCopy;
            _instanceCopy = null;
        }

        #endregion Platform Dependency
    }
}
