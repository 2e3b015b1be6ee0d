using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     A read-only list of the given items, each held once, in the order first given.
    /// </summary>
    public class ReadOnlyDistinctCollection<T> : ReadOnlyCollection<T>
    {
        public ReadOnlyDistinctCollection(IEnumerable<T> items)
            : base(items.Distinct().ToList())
        {
        }
    }
}
