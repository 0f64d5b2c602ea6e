/*
 * ScriptableObject asset that serializes a list of other ScriptableObjects; Objects hands out that
 * same list, so callers edit the stored list directly.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Evdarel.Utilities.ScriptableObjects {
    public class EditorScriptableObject : ScriptableObject {
        [SerializeField]
        private List<ScriptableObject> _scriptableObjects = new List<ScriptableObject>();

        public List<ScriptableObject> Objects => _scriptableObjects;

    }
}
