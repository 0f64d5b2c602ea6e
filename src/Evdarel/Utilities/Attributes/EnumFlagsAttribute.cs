/*
 * Marker attribute with no data, allowed once per field.
 */
using UnityEngine;

namespace Evdarel.Utilities.Attributes {
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple =false)]
    public class EnumFlagsAttribute : PropertyAttribute{    
    }
}
