using System;

namespace Evdarel.Utilities {
    public static class TypeUtils {
        // Values saved as their plain text and read back through the type's Parse(string).
        public static bool IsPrimitive(Type type) {
            return type.IsPrimitive || type == typeof(string) || type == typeof(decimal);
        }

        public static bool IsPrimitive(object data) {
            return data != null && IsPrimitive(data.GetType());
        }
    }
}
