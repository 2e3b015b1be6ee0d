using System.Collections.Generic;

namespace PRIRORA.UtilsLib.Collections
{
    public static class CollectionExtensions
    {
        /// <summary>Adds every item to the collection; a set keeps an item already present once.</summary>
        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (var item in items)
                collection.Add(item);
        }
    }
}
