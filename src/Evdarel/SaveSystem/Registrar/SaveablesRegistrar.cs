/*
 * Groups saveable objects by save type. On registration it uses reflection to find their members
 * marked for saving and their save, load, delete and migration hooks, and stores them as
 * SaveableObjectMetadata. A save type stays a key only while its list has at least one entry:
 * registration creates the list just before adding to it, and unregistration drops the key once
 * the list empties. Lookups by save type hand out the stored list itself, while lookups by
 * saveable search every list by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Evdarel.SaveSystem.Attributes;
using Evdarel.Utilities;
using JetBrains.Annotations;
using UnityEngine;

namespace Evdarel.SaveSystem.Registrar
{
    public class SaveablesRegistrar : ISaveableRegistrar
    {
        private readonly IDictionary<SType.SaveType, IList<SaveableObjectMetadata>> _saveableMapping;

        public SaveablesRegistrar() {
            _saveableMapping = new Dictionary<SType.SaveType, IList<SaveableObjectMetadata>>();
        }

        public IList<SType.SaveType> RegisteredSaveTypes {
            // Returns a new list copied from the keys, so changing it does not change the
            // registrar.
            get { return _saveableMapping.Keys.ToList(); }
        }

        public void RegisterSaveable(SType.SaveType saveType, ISaveable saveable) {
            // The duplicate check searches only this save type and only runs when it already has
            // an entry. A saveable registered under a different type can therefore be
            // registered again.
            if (_saveableMapping.ContainsKey(saveType)) {
                var alreadyRegistered = _saveableMapping[saveType]
                    .FirstOrDefault(x => ReferenceEquals(x.Saveable, saveable));
                if (alreadyRegistered != null) {
                    Debug.Log("Saveable already registered in registrar, discarding call.");
                    return;
                }
            }

            // look for fields with the 'Save' attribute
            var fieldsToBeSaved = saveable.GetType()
                .GetFields(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(fieldInfo => fieldInfo.GetCustomAttributes(typeof(SaveAttribute), true).Length > 0)
                .ToList();

            // look for properties with the 'Save' attribute
            var propertiesToBeSaved = saveable.GetType()
                .GetProperties(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)
                .Where(propertyInfo => propertyInfo.GetCustomAttributes(typeof(SaveAttribute), true).Length > 0)
                .ToList();

            // look for methods that hook into the saving process
            MethodInfo beforeSave = null, 
                afterSave = null, 
                beforeLoad = null, 
                afterLoad = null,
                beforeDelete = null,
                afterDelete = null,
                migrationMethod = null;

            // Each hook variable keeps the last matching method in the order reflection returns
            // them, so if two methods carry the same attribute only one is kept; one method with
            // several attributes fills several hooks.
            foreach (var methodInfo in saveable.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public)) {
                if (HasAttribute(methodInfo, typeof(BeforeSaveAttribute))) {
                    beforeSave = methodInfo;
                }

                if (HasAttribute(methodInfo, typeof(AfterSaveAttribute))) {
                    afterSave = methodInfo;
                }

                if (HasAttribute(methodInfo, typeof(BeforeLoadAttribute))) {
                    beforeLoad = methodInfo;
                }

                if (HasAttribute(methodInfo, typeof(AfterLoadAttribute))) {
                    afterLoad = methodInfo;
                }
                
                if (HasAttribute(methodInfo, typeof(BeforeDeleteAttribute))) {
                    beforeDelete = methodInfo;
                }
                    
                if (HasAttribute(methodInfo, typeof(AfterDeleteAttribute))) {
                    afterDelete = methodInfo;
                }
                
                if (HasAttribute(methodInfo, typeof(MigrateSaveAttribute))) {
                    migrationMethod = methodInfo;
                }
            }

            // Only reached for a new saveable; the list is created here so the key never maps to
            // an empty list.
            if (!_saveableMapping.ContainsKey(saveType)) {
                _saveableMapping.Add(saveType, new List<SaveableObjectMetadata>());
            }

            _saveableMapping[saveType].Add(
                new SaveableObjectMetadata(
                    saveable, 
                    beforeSave, afterSave,
                    beforeLoad, afterLoad, 
                    beforeDelete, afterDelete,
                    migrationMethod,
                    fieldsToBeSaved, propertiesToBeSaved)
            );
        }

        public void UnregisterSaveable(SType.SaveType saveType, ISaveable saveable) {
            var toRemove = new List<SaveableObjectMetadata>(); 
            
            var saveableList = GetMetaObjectsOfSaveType(saveType);

            if (saveableList.Count == 0) {
                return;
            }
            
            // Matches by UniqueIdentifier rather than by reference, so every saveable under this
            // type that shares the identifier is removed; SaveState gives all saveables on one
            // object the same GUID, so unregistering one of them removes them all.
            saveableList.Where(saveableObjectMetadata =>
                    saveableObjectMetadata.Saveable.UniqueIdentifier.Equals(saveable.UniqueIdentifier))
                .ForEach(item => {
                    toRemove.Add(item);
                });

            // Removal happens after collecting, so the stored list is not changed while the query
            // over it is still enumerating.
            toRemove.ForEach(item => {
                saveableList.Remove(item);
            });

            if (saveableList.Count == 0) {
                _saveableMapping.Remove(saveType);
            }
        }

        public IList<SaveableObjectMetadata> GetMetaObjectsOfSaveType(SType.SaveType saveType) {
            IList<SaveableObjectMetadata> list;
            _saveableMapping.TryGetValue(saveType, out list);
            // A missing type yields a fresh empty list, and items added to it are not stored,
            // unlike additions to the list returned for a registered type.
            return list ?? new List<SaveableObjectMetadata>();
        }

        public IList<SaveableObjectMetadata> GetMetaObjectsOfSaveable(ISaveable saveable) {
            // Can return several entries when the same object was registered under more than one
            // save type.
            return _saveableMapping.Values
                .SelectMany(saveables => saveables)
                .Where(s => ReferenceEquals(s.Saveable, saveable)).ToList();
        }

        /// <summary>
        /// Inherited attributes count, because the search passes true for inherit.
        /// </summary>
        [Pure] private static bool HasAttribute([NotNull] MethodInfo methodInfo, [NotNull] Type attributeType) => 
            methodInfo.GetCustomAttributes(attributeType, true).FirstOrDefault(x => x != null) != null;
    }
}
