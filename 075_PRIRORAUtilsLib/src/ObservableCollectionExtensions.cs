using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     Builds observable collections from sequences.
    /// </summary>
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        ///     A read-only observable collection over a new collection holding the items.
        /// </summary>
        public static ReadOnlyObservableCollection<T> BuildReadOnlyObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ReadOnlyObservableCollection<T>(new ObservableCollection<T>(items));
        }
    }
}
