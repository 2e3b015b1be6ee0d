/*
 * Extension helpers: one joins a sequence into a comma-separated string, the other copies
 * key-value pairs into a new Dictionary.
 */
#region Using Directives

using System.Collections.Generic;
using System.Linq;
using System.Text;

#endregion // Using Directives

namespace DanteDotNet
{
    static class EnumerableExtensions
    {
        public static string ToCommaSeparatedString<T>(this IEnumerable<T> collection)
        {
            var builder = new StringBuilder();
            var isFirst = true;

            foreach (var item in collection)
            {
                // A separator goes before every item but the first, so [1, 2, 3] gives "1, 2, 3"
                // and an empty sequence gives an empty string.
                if (!isFirst)
                {
                    builder.Append(", ");
                }

                builder.Append(item);
                isFirst = false;
            }

            return builder.ToString();
        }

        public static Dictionary<TKey, TValue> CopyToDictionary<TKey, TValue>(this IEnumerable<KeyValuePair<TKey, TValue>> dictionary)
        {
            // ToDictionary throws ArgumentException if two pairs share a key.
            return dictionary.ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
        }
    }
}
