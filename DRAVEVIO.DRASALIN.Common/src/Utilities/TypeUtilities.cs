/*
 * Looks up a public static field, inherited ones included, by name and exact type T, and returns
 * its constant value.
 */
using System;
using System.Linq;
using System.Reflection;

namespace DRAVEVIO.DRASALIN.Common.Utilities
{
    public static class TypeUtilities
    {
        public static T GetConstantValue<T>(this Type type, string name)
        {
            var field = type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy).FirstOrDefault(fi => fi.Name == name && fi.FieldType == typeof(T));

            // When no field matches, the result is null. Unboxing that to a value type T throws.
            return (T)field?.GetRawConstantValue();
        }
    }

}
