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

        public static string AsString(this System.Collections.IEnumerable items, bool outerBrackets = true, bool addSpaces = false,
                                      string separator = ",", string nullValue = null,
                                      Func<string, string> modifier = null)
        {
            return AsString(items?.Cast<object>(), outerBrackets, addSpaces, separator, nullValue, modifier);
        }

        public static IEnumerable<T> WhereNotNull<T>(this IEnumerable<T> items) where T : class => items.Where(item => item != null);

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

        /// <summary>
        ///     Splits the items into <paramref name="blocks"/> consecutive blocks of one length (the last may be
        ///     shorter) and takes one item of each block in turn: 1,2,3,4,5,6 in 2 blocks gives 1,4,2,5,3,6.
        /// </summary>
        public static IEnumerable<T> SelfInterleave<T>(this IEnumerable<T> items, int blocks)
        {
            var list = items.ToList();
            var blockLength = (list.Count + blocks - 1) / blocks;
            var result = new List<T>(list.Count);
            for (var i = 0; i < blockLength; i++)
            {
                for (var block = 0; block < blocks; block++)
                {
                    var index = block * blockLength + i;
                    if (index < list.Count)
                        result.Add(list[index]);
                }
            }

            return result;
        }
    }

    public static class Enumerables
    {
        /// <summary>The sequences' items one after another; null sequences are skipped.</summary>
        public static IEnumerable<T> Flatten<T>(params IEnumerable<T>[] sequences) => sequences.Where(s => s != null).SelectMany(s => s);
    }

    public static class DisposableExtensions
    {
        /// <summary>Disposes each item that is not null.</summary>
        public static void DisposeAll<T>(this IEnumerable<T> items) where T : IDisposable
        {
            foreach (T item in items.ToList())
                item?.Dispose();
        }
    }
}
