using System;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace PRIRORA.UtilsLib.Reflection
{
    /// <summary>
    ///     Reads the values of properties marked with an attribute.
    /// </summary>
    public static class PropertyAttributeHelpers
    {
        /// <summary>
        ///     The value of the first property of the object that carries <typeparamref name="TAttribute"/>, boxed, or
        ///     null when no property carries it.
        /// </summary>
        public static StrongBox<TValue> GetPropertyValue<TAttribute, TValue>(this object obj) where TAttribute : Attribute
        {
            PropertyInfo property = obj.GetType()
                .GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .FirstOrDefault(p => p.IsDefined(typeof(TAttribute), true));
            return property == null ? null : new StrongBox<TValue>((TValue)property.GetValue(obj, null));
        }
    }
}
