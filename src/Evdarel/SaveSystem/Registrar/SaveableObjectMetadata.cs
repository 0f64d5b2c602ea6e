/*
 * Records, for one registered saveable, the reflected hook methods and the fields and properties
 * marked for saving, as SaveablesRegistrar builds it. Each hook may be null when the type has no
 * method for it. The two member lists are stored as the references passed in.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Evdarel.SaveSystem.Registrar
{
    public class SaveableObjectMetadata
    {
        public readonly ISaveable Saveable;
        public readonly MethodInfo BeforeSaveMethod;
        public readonly MethodInfo AfterSaveMethod;
        public readonly MethodInfo BeforeLoadMethod;
        public readonly MethodInfo AfterLoadMethod;
        public readonly MethodInfo BeforeDeleteMethod;
        public readonly MethodInfo AfterDeleteMethod;
        public readonly MethodInfo MigrateMethod;
        public readonly IList<FieldInfo> SerializedFields;
        public readonly IList<PropertyInfo> SerializedProperties;

        public SaveableObjectMetadata(ISaveable saveable, 
            MethodInfo beforeSaveMethod, 
            MethodInfo afterSaveMethod,
            MethodInfo beforeLoadMethod, 
            MethodInfo afterLoadMethod,
            MethodInfo beforeDeleteMethod,
            MethodInfo afterDeleteMethod,
            MethodInfo migrateMethod,
            IList<FieldInfo> serializedFields, 
            IList<PropertyInfo> serializedProperties) {
            Saveable = saveable;
            BeforeSaveMethod = beforeSaveMethod;
            AfterSaveMethod = afterSaveMethod;
            BeforeLoadMethod = beforeLoadMethod;
            AfterLoadMethod = afterLoadMethod;
            AfterDeleteMethod = afterDeleteMethod;
            BeforeDeleteMethod = beforeDeleteMethod;
            MigrateMethod = migrateMethod;
            SerializedFields = serializedFields;
            SerializedProperties = serializedProperties;
            // Read from the runtime type, so a subclass gives its own name; a null saveable throws
            // here.
            FullClassName = saveable.GetType().FullName;
        }

        public string FullClassName { get; private set; }

        /// <summary>
        /// Fields come first, then properties; the sequence is lazy and reads both lists only when
        /// enumerated.
        /// </summary>
        public IEnumerable<MemberInfo> ConcatFieldsAndProperties() {
            return SerializedFields.Cast<MemberInfo>()
                .Concat(SerializedProperties.Cast<MemberInfo>());
        }
    }
}
