/*
 * Extension that copies a float onto all three axes, e.g. 2 becomes (2, 2, 2).
 */
using UnityEngine;

namespace Evdarel.Utilities.Extensions {
    public static class PrimitiveExtensions {
        public static Vector3 AsVector3(this float value) {
            return  new Vector3(value, value,value);
        }
    }
}
