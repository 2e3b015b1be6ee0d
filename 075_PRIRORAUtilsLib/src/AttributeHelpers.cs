using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Reads attributes from enum entries and types.
    /// </summary>
    public static class AttributeHelpers
    {
        /// <summary>
        ///     Every entry of <typeparamref name="TEnum"/> with its <typeparamref name="TAttribute"/>, or null for an
        ///     entry that has none.
        /// </summary>
        public static Dictionary<TEnum, TAttribute> GetFromEnumEntries<TEnum, TAttribute>() where TEnum : struct where TAttribute : Attribute
        {
            return GetMultiFromEnumEntries<TEnum, TAttribute>().ToDictionary(pair => pair.Key, pair => pair.Value?.First());
        }

        /// <summary>
        ///     Every entry of <typeparamref name="TEnum"/> with all its <typeparamref name="TAttribute"/>s, or null for
        ///     an entry that has none.
        /// </summary>
        public static Dictionary<TEnum, TAttribute[]> GetMultiFromEnumEntries<TEnum, TAttribute>() where TEnum : struct where TAttribute : Attribute
        {
            var entries = new Dictionary<TEnum, TAttribute[]>();
            foreach (var field in typeof(TEnum).GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attributes = field.GetCustomAttributes(typeof(TAttribute), false).Cast<TAttribute>().ToArray();
                entries[(TEnum)field.GetValue(null)] = attributes.Length == 0 ? null : attributes;
            }
            return entries;
        }

        /// <summary>
        ///     The <typeparamref name="TAttribute"/>s on a type (and its base types when <paramref name="inherit"/>).
        /// </summary>
        public static IEnumerable<TAttribute> GetAttributes<TAttribute>(this Type type, bool inherit) where TAttribute : Attribute
        {
            return type.GetCustomAttributes(typeof(TAttribute), inherit).Cast<TAttribute>();
        }

        /// <summary>
        ///     The first <typeparamref name="TAttribute"/> on a type (and its base types when <paramref name="inherit"/>),
        ///     or null when it has none.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this Type type, bool inherit) where TAttribute : Attribute
        {
            return type.GetAttributes<TAttribute>(inherit).FirstOrDefault();
        }

        /// <summary>
        /// A value read from the attribute of type <typeparamref name="TAttribute"/> on the object's
        /// type (inherited ones included), or <paramref name="defaultValue"/> when the type has none.
        /// </summary>
        public static TValue GetValueFromAttribute<TAttribute, TValue>(object obj, Func<TAttribute, TValue> valueGetter, TValue defaultValue = default(TValue))
            where TAttribute : Attribute
        {
            var attribute = obj?.GetType().GetAttribute<TAttribute>(true);
            return attribute == null ? defaultValue : valueGetter(attribute);
        }

        /// <summary>
        ///     The first <typeparamref name="TAttribute"/> on the object's class, or null when it has none.
        /// </summary>
        public static TAttribute GetAttribute<TAttribute>(this object obj, bool inherit) where TAttribute : Attribute
        {
            return obj.GetType().GetAttribute<TAttribute>(inherit);
        }
    }
}
