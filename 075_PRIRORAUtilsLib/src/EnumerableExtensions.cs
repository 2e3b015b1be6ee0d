using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace PRIRORA.UtilsLib
{
    public static class EnumerableExtensions
    {
        /// <summary>
        ///     Joins the items' strings with <paramref name="separator"/>, e.g. "[a,b,c]"; with
        ///     <paramref name="addSpaces"/> the brackets are padded: "[ a,b,c ]".
        /// </summary>
        /// <param name="nullValue">Text for a null item; "null" when not given.</param>
        /// <param name="modifier">Applied to each item's text.</param>
        public static string AsString<T>(this IEnumerable<T> items, bool outerBrackets = true, bool addSpaces = false,
                                         string separator = ",", string nullValue = null,
                                         Func<string, string> modifier = null)
        {
            var builder = new StringBuilder();
            if (outerBrackets)
                builder.Append(addSpaces ? "[ " : "[");
            if (items != null)
                builder.Append(string.Join(separator, items.Select(item =>
                {
                    var text = item == null ? nullValue ?? "null" : item.ToString();
                    return modifier == null ? text : modifier(text);
                })));
            if (outerBrackets)
                builder.Append(addSpaces ? " ]" : "]");
            return builder.ToString();
        }

        public static V TryGetValueOrDefault<K, V>(this IDictionary<K, V> dictionary, K key, V defaultValue = default(V))
        {
            return dictionary.TryGetValue(key, out var value) ? value : defaultValue;
        }

        /// <summary>A hash of the items in their order.</summary>
        public static int GetHashCodeOfEnumerable<T>(this IEnumerable<T> items)
        {
            unchecked
            {
                int hash = 17;
                foreach (var item in items)
                    hash = hash * 31 + (item == null ? 0 : item.GetHashCode());
                return hash;
            }
        }

        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (var item in items)
                action(item);
        }
    }
}
