/*
 * Checks that all indices are distinct. The sequence is materialised once and its count is
 * compared with the count of distinct indices. For example, indices 1, 2, 2 give 3 against 2,
 * which is false; an empty sequence gives true.
 */
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.RoutingEngine.IO
{
    public static class IndexedExtensions
    {
        public static bool AreUniquelyIndexed<TIndex>(this IEnumerable<IIndexed<TIndex>> indexedItems)
        {
            var itemArray = indexedItems.ToArray();
            return itemArray.Count() == itemArray.Select(t => t.Index).Distinct().Count();
        }
    }
}
