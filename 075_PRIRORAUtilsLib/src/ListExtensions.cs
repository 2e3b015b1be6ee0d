using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    public static class ListExtensions
    {
        /// <summary>
        ///     Removes every item for which <paramref name="predicate"/>, given the item and <paramref name="state"/>,
        ///     is true; returns how many were removed.
        /// </summary>
        public static int Remove<T, TState>(this IList<T> list, TState state, Func<T, TState, bool> predicate)
        {
            var removed = 0;
            for (var i = list.Count - 1; i >= 0; i--)
            {
                if (predicate(list[i], state))
                {
                    list.RemoveAt(i);
                    removed++;
                }
            }
            return removed;
        }
    }
}
