/*
 * Property attribute, allowed once on a field, property, class or struct, that only records
 * settings: the name of the controlling field and two flags.
 */
using UnityEngine;

namespace Evdarel.Utilities.Attributes {

    [System.AttributeUsage(System.AttributeTargets.Field | System.AttributeTargets.Property | System.AttributeTargets.Class | System.AttributeTargets.Struct, AllowMultiple = false)]
    public class ConditionalHideAttribute : PropertyAttribute {
        //The name of the field that will be in control
        public string ConditionalSourceField;
        public bool HideInInspector;
        public bool All;

        /// <summary>
        /// Leaves HideInInspector false and All true; the two-argument constructor also keeps All
        /// true, so only the three-argument form can set All to false.
        /// </summary>
        public ConditionalHideAttribute(string conditionalSourceField) {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = false;
            All= true;
        }

        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector) {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = hideInInspector;
            All= true;
        }
        public ConditionalHideAttribute(string conditionalSourceField, bool hideInInspector, bool all) {
            ConditionalSourceField = conditionalSourceField;
            HideInInspector = hideInInspector;
            All= all;
        }
    }
}
