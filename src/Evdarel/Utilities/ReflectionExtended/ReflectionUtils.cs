/*
 * Reflection helpers that read a member name from a lambda, list public constants, and find fields
 * of an exact type. Others scan assemblies for attributed types or concrete subclasses, read or
 * write a member whether it is a field or a property, and copy same-named, same-typed members
 * between objects.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;

namespace Evdarel.Utilities.ReflectionExtended {
    public static class ReflectionUtils {
        /// <summary>
        /// Public and non-public instance members only; statics never match, and private members
        /// declared on base classes are not returned.
        /// </summary>
        public const BindingFlags ALL_FLAG = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        /// <summary>
        /// Works only when the lambda body is a plain member access, e.g. x =&gt; x.Name gives
        /// Name; a method call, or a value-type member boxed to object, makes the cast throw
        /// InvalidCastException.
        /// </summary>
        public static string GetMemberName<T,TValue>(Expression<Func<T,TValue>> memberAccess){
            return ((MemberExpression)memberAccess.Body).Member.Name;
        }

        public static FieldInfo[] GetConstants(this Type type) {
            // FlattenHierarchy adds public statics inherited from base classes; the filter keeps
            // const fields and drops static readonly ones, which are init-only rather than
            // literal.
            var fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);

            // ReSharper disable once ConvertClosureToMethodGroup
            return fieldInfos.Where(fi => fi.IsLiteral && !fi.IsInitOnly).ToArray();
        }

        /// <summary>
        /// The raw value is unboxed to T, so T must match the constant's type exactly: an int
        /// constant read with T as long throws InvalidCastException.
        /// </summary>
        public static KeyValuePair<string, T>[] GetConstantsPair<T>(this Type type) {
            var constants = type.GetConstants();
            return constants.Select(f => new KeyValuePair<string, T>(f.Name, (T) f.GetRawConstantValue())).ToArray();
        }

        public static string[] GetConstantsNames(this Type type) {
            var constants = type.GetConstants();
            return constants.Select(f => f.Name).ToArray();
        }

        public static T[] GetConstantsValues<T>(this Type type) {
            var constants = type.GetConstants();
            return constants.Select(f => (T)f.GetRawConstantValue()).ToArray();
        }


        /// <summary>
        /// Uses exact type equality: a field typed as a subclass of T is not returned.
        /// </summary>
        public static FieldInfo[] GetFieldsOfType<T>(this Type type) {
            return type.GetFields(ALL_FLAG).Where(f => f.FieldType == typeof(T)).ToArray();
        }


        /// <summary>
        /// Walks every type in every loaded assembly; inherited attributes count, and when a type
        /// has several matching attributes only the first is kept.
        /// </summary>
        public static TypeWithAttribute[] GetClassesWithAttribute<T>() where T : Attribute {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(a => a.GetTypes(), (a, t) => new {a, t})
                .Select(a => new {a, attributes = a.t.GetCustomAttributes(typeof(T), true)})
                .Where(a => a.attributes != null && a.attributes.Length > 0)
                .Select(a => new TypeWithAttribute(a.a.t, a.attributes[0] as T)).ToArray();
        }

        /// <summary>
        /// Searches only the assembly that declares T; T itself and abstract subclasses are left
        /// out.
        /// </summary>
        public static Type[] GetSubclassesOf<T>() where T : class {
            return typeof(T).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(T)) && !t.IsAbstract).ToArray();
        }   

        /// <summary>
        /// Null comes back both for members that are neither field nor property and for a null
        /// value, so callers cannot tell them apart.
        /// </summary>
        public static object GetValueOfPropertyOrField(MemberInfo memberInfo, object target) {
            var fieldInfo = memberInfo as FieldInfo;
            if (fieldInfo != null) {
                return fieldInfo.GetValue(target);
            }
            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo != null) {
                return propertyInfo.GetValue(target, null);
            }

            return null;
        }

        public static Type GetTypeOfPropertyOrField(MemberInfo memberInfo) {
            var fieldInfo = memberInfo as FieldInfo;
            if (fieldInfo != null) {
                return fieldInfo.FieldType;
            }
            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo != null) {
                return propertyInfo.PropertyType;
            }

            return null;
        }
        /// <summary>
        /// Read-only properties and other member kinds are skipped silently.
        /// </summary>
        public static void SetValueOfPropertyOrField(MemberInfo memberInfo, object target, object value) {
            var fieldInfo = memberInfo as FieldInfo;
            if (fieldInfo != null) {
                fieldInfo.SetValue(target, value);
            }
            var propertyInfo = memberInfo as PropertyInfo;
            if (propertyInfo != null && propertyInfo.CanWrite) {
                propertyInfo.SetValue(target, value, null);
            }
        }

        /// <summary>
        /// Copies properties first, then fields, matching by name and identical type; source and
        /// target may be different types. Each member is tried alone and exceptions are swallowed,
        /// so one failing getter or setter does not stop the rest.
        /// </summary>
        public static void CopyToAllByName(this object source, object target) {
            Type sourceType = source.GetType();
            Type targetType = target.GetType();
            
            foreach (PropertyInfo property in sourceType.GetProperties(ALL_FLAG)) {
                try {
                    PropertyInfo targetProperty =
                        targetType.GetProperty(property.Name, ALL_FLAG);
                    if (targetProperty != null && targetProperty.CanWrite && targetProperty.PropertyType == property.PropertyType) {
                        targetProperty.SetValue(target, 
                            property.GetValue(source, (object[]) null), ALL_FLAG, null, null, 
                            CultureInfo.CurrentCulture);    
                    }
                }
                catch {
                }
            }
            
            foreach (FieldInfo myField in sourceType.GetFields(ALL_FLAG)) {
                try {
                    FieldInfo targetField = targetType.GetField(myField.Name, ALL_FLAG);
                    if (targetField != null && targetField.FieldType == myField.FieldType) {
                        targetField.SetValue(target,  myField.GetValue(source), ALL_FLAG, 
                            null, CultureInfo.CurrentCulture);
                    }
                }
                catch {
                }
            }


        }

        /// <summary>
        /// Same copy with the arguments reversed, so the call reads from the target's side.
        /// </summary>
        public static void CopyFromAllByName(this object target, object source) {
            source.CopyToAllByName(target);
        }
    }
    public struct TypeWithAttribute {
        public readonly Type ObjectType;
        public readonly Attribute ObjectAttribute;

        public TypeWithAttribute(Type objectType, Attribute objectAttribute) {
            ObjectType = objectType;
            ObjectAttribute = objectAttribute;
        }
    }
}
