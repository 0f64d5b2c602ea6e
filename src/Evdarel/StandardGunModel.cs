/*
 * Standard gun settings: objects shown only while selected, and a subscription flag.
 */
using UnityEngine;

namespace Evdarel {
    [System.Serializable]
    public class StandardGunModel : WeaponModel
    {
        public GameObject[] OnlyActiveWhenSelected;
        public bool WeaponChangeRegistered;
    }
}
