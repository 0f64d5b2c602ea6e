/*
 * Unity component that, on Start, gives every ISaveable component on its GameObject the serialized
 * GUID as identifier and registers each one under the serialized save type, then unregisters them
 * on destroy. SaveSystem must be set before Start runs, because both Start and OnDestroy
 * dereference its Registrar.
 */
using Evdarel.SaveSystem.SType;
using Evdarel.Utilities.GUID;
using JetBrains.Annotations;
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.SaveSystem
{
    [UnityGUID]
    public class SaveState : MonoBehaviour
    {
		[SerializeField, SaveTypeStyle] private SaveType _saveType;
        [SerializeField] private UnityGUID _guid = new UnityGUID();

        protected UnityGUID Guid => _guid;

        protected SaveType SaveType => _saveType;

        protected List<ISaveable> ToSave { get; set; }
        protected ISaveSystem SaveSystem { get; set; }
        
        public SaveState() {
            ToSave = new List<ISaveable>();
        }
        
        [UsedImplicitly]
        protected virtual void Start() {
            var saveables = GetComponents<ISaveable>();

			foreach (var saveable in saveables) {
				saveable.UniqueIdentifier = _guid.GUID;
			}
			
			ToSave.AddRange(saveables);
			// The registrar skips any of these already listed under this save type.
			ToSave.ForEach(item => SaveSystem.Registrar.RegisterSaveable(_saveType, item));
        }

        [UsedImplicitly]
        protected virtual void OnDestroy() {
            ToSave.ForEach(item => SaveSystem.Registrar.UnregisterSaveable(_saveType, item));
        }
    }
}
