/*
 * Marks the sensors' string fields that hold blackboard variable names, together with the value
 * type those variables hold.
 */
namespace ActionAI.NCExtended {
    using System;
    using UnityEngine;

    public class NCVariableAttribute : PropertyAttribute {
        /// <summary>
        /// In this document the sensors always pass the type, for example
        /// typeof(List&lt;Transform&gt;), and keep the defaults for the other two flags.
        /// </summary>
        public NCVariableAttribute(Type valueType = null, bool editable = true, bool publicsOnly = true) {
            PublicsOnly = publicsOnly;
            ValueType = valueType;
            Editable = editable;
        }
        public Type ValueType { get; set; }
        public bool Editable { get; set; }
        public bool PublicsOnly { get; set; }
    }
}
