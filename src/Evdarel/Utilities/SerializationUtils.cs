/*
 * Converts a string by finding a public Parse(string) method on the target type through reflection
 * and invoking it; a type without one gets the string itself back.
 */
using System;
using System.Reflection;

namespace Evdarel.Utilities {
    public static class SerializationUtils {

        /// <summary>
        /// For a struct with no Parse, the returned string cannot be cast to T, so this throws
        /// InvalidCastException.
        /// </summary>
        public static T ConvertStringToPrimitive<T>(string str) where T : struct {
            return (T) ConvertStringToPrimitive(str, typeof(T));
        }

        public static object ConvertStringToPrimitive(string str, Type targetType) {
            object result;
            var mi = targetType.GetMethod("Parse", 
                new[] { typeof(string) });

            if (mi != null) {
                result = mi.Invoke(null, new object[] { str });
            } else {
                result = str;
            }
            
            return result;
        }
    }
}
