using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class EnumeratorExtensions
    {
        /// <summary>
        /// The next <paramref name="count"/> items of the enumerator (fewer if it ends first); the
        /// enumerator is moved no further than the last item taken, so it can go on after them.
        /// </summary>
        public static IEnumerable<T> Take<T>(this IEnumerator<T> enumerator, int count)
        {
            for (var taken = 0; taken < count && enumerator.MoveNext(); taken++)
            {
                yield return enumerator.Current;
            }
        }
    }

    public static class IndexedEnumerableExtensions
    {
        /// <summary>Calls <paramref name="action"/> with each item and its zero-based position.</summary>
        public static void ForEach<T>(this IEnumerable<T> items, Action<T, int> action)
        {
            var index = 0;
            foreach (var item in items)
            {
                action(item, index++);
            }
        }

        /// <summary>The items of each sequence one after another; null sequences are skipped.</summary>
        public static IEnumerable<T> Flatten<T>(this IEnumerable<IEnumerable<T>> sequences) => sequences.Where(s => s != null).SelectMany(s => s);
    }
}
