using System;
using System.Collections.Generic;
using System.Reflection;

namespace PRIRORA.UtilsLib.Reflection
{
    /// <summary>
    ///     A property's <typeparamref name="TAttribute"/> with the property's value.
    /// </summary>
    public sealed class AttributedPropertyValue<TAttribute, TValue> where TAttribute : Attribute
    {
        public AttributedPropertyValue(TAttribute attribute, TValue value)
        {
            Attribute = attribute;
            Value = value;
        }

        public TAttribute Attribute { get; }

        public TValue Value { get; }
    }

    /// <summary>
    ///     Reads the values of all the properties marked with an attribute.
    /// </summary>
    public static class AttributedPropertyValueHelpers
    {
        /// <summary>
        ///     Each property of the object that carries <typeparamref name="TAttribute"/>, in the order the type gives
        ///     them, with that attribute and the property's value.
        /// </summary>
        public static IEnumerable<AttributedPropertyValue<TAttribute, TValue>> GetAttributedPropertyValues<TAttribute, TValue>(this object obj)
            where TAttribute : Attribute
        {
            foreach (PropertyInfo property in obj.GetType().GetProperties(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                var attribute = (TAttribute)property.GetCustomAttribute(typeof(TAttribute), true);
                if (attribute != null)
                {
                    yield return new AttributedPropertyValue<TAttribute, TValue>(attribute, (TValue)property.GetValue(obj, null));
                }
            }
        }
    }
}
