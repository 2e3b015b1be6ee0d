using System;
using System.ComponentModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides convenience extension methods for Enum.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        ///     Returns whether the value is part of a set of provided of enum values.
        /// </summary>
        /// <param name="value">The value to check for.</param>
        /// <param name="valuesToCheck">The set of enum values to check for.</param>
        /// <returns>True when the value is part of the set of enum values to check for.</returns>
        public static bool IsIn(this Enum value, params Enum[] valuesToCheck)
        {
            // Enum equality needs the same enum type as well as value, so members of different
            // enums with the same number never match.
            return valuesToCheck.Contains(value);
        }

        /// <summary>
        ///     Returns the entries for a particular enum type.
        /// </summary>
        /// <typeparam name="TEnum">The enum type to get the entries for.</typeparam>
        /// <returns>The entries.</returns>
        /// <exception cref="ArgumentException">Is thrown when TEnum is not an enum type.</exception>
        public static System.Collections.Generic.IEnumerable<TEnum> GetEnumEntries<TEnum>() where TEnum : struct
        {
            var enumType = typeof(TEnum);

            // The struct constraint can't restrict TEnum to enums, so this is checked at run time.
            if (!enumType.IsEnum) throw new ArgumentException("Type " + enumType + " is not a valid enum.");

            // Values come back ordered by their unsigned underlying value, not in declaration
            // order.
            return Enum.GetValues(enumType).Cast<TEnum>();
        }

        /// <summary>
        ///     Returns a description for the enum value.
        /// </summary>
        /// <param name="value">The enum value to get the description for.</param>
        /// <returns>Description for the enum value.</returns>
        public static string ToDescription(this Enum value)
        {
            var attributes =
                (DescriptionAttribute[])
                value.GetType().GetField(value.ToString()).GetCustomAttributes(typeof(DescriptionAttribute), false);

            // Without a DescriptionAttribute the member name is used; with several, only the first
            // counts.
            if (attributes.Length == 0) return value.ToString();

            return attributes.First().Description;
        }

        /// <summary>
        ///     Tries to resolve the source string value for a enum value.
        /// </summary>
        /// <typeparam name="TEnum">The enum type.</typeparam>
        /// <param name="description">The string value to resolve to an enum value.</param>
        /// <param name="enumValue">The resolved enum value.</param>
        /// <returns>True when the enum value is matched with the provided string description.</returns>
        public static bool TryGetEnumValue<TEnum>(this string description, out TEnum enumValue) where TEnum : struct
        {
            var filteredEnumEntries =
                GetEnumEntries<TEnum>()
                    .Where(curEnum => string.Equals(description, EnumValueHelper<TEnum>.GetEnumValueDisplayName(curEnum), StringComparison.Ordinal))
                    .ToArray();

            // Exactly one match is required, compared ordinal and case-sensitive against each
            // description or name; none or several give false and default(TEnum).
            var result = filteredEnumEntries.Length == 1;
            enumValue = result ? filteredEnumEntries.First() : default(TEnum);

            return result;
        }
    }
}
