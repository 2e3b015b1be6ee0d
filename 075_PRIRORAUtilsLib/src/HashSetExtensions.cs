using System;
using System.Collections.Generic;
using System.Text;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Provides extensions to Hash Sets.
    /// </summary>
    public static class HashSetExtensions
    {
        /// <summary>
        ///     Converts a hash set of items into an "[item1, item2, item3]" string.
        /// </summary>
        /// <typeparam name="T">The item type.</typeparam>
        /// <param name="hashSet">The source hash set.</param>
        /// <param name="modifier">
        ///     Optional modifier function to manipulate each individual item's string representation that is
        ///     applied before the item is added to the array.
        /// </param>
        /// <returns>An "[item1, item2, item3]" string.</returns>
        public static string ToAllString<T>(this HashSet<T> hashSet, Func<string, string> modifier = null)
        {
            // A null set yields an empty string rather than the bracketed form.
            if (hashSet == null)
                return string.Empty;

            // Brackets are added here around the joined items, e.g. "[a, b]".
            var resultStringBuilder = new StringBuilder("[");
            resultStringBuilder.Append(hashSet.AsString(false, false, ", ", modifier: modifier));
            resultStringBuilder.Append("]");
            return resultStringBuilder.ToString();
        }
    }
}
