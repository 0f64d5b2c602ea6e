/*
 * Serializable string id that stays empty until Reset stores a fresh random Guid string; the
 * attribute beside it carries no data.
 */
using System;
using UnityEngine;

namespace Evdarel.Utilities.GUID {
    [Serializable]
    public class UnityGUID {
        [SerializeField]
        string _id = string.Empty;

        public string GUID => _id;

        public void Reset() {
            _id = Guid.NewGuid().ToString();
        }
    }

    public class UnityGUIDAttribute : System.Attribute { }

}
