using System;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Helper with convenience helper methods for enum types.
    /// </summary>
    /// <typeparam name="TEnum">The enum type.</typeparam>
    public static class EnumValueHelper<TEnum> where TEnum : struct
    {
        /// <summary>
        ///     Returns a string value for an enum value.
        /// </summary>
        /// <param name="value">Enum value to get the string value for.</param>
        /// <returns>String value for the enum value.</returns>
        public static string GetEnumValueDisplayName(TEnum value)
        {
            // Same lookup as EnumExtensions.ToDescription for a typed value: the first
            // DescriptionAttribute on the member, else its name.
            var attributes =
                (DescriptionAttribute[])
                value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length == 0) return value.ToString();

            return attributes.First().Description;
        }
    }
}
