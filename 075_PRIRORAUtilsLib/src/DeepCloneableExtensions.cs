using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.UtilsLib
{
    public static class DeepCloneableExtensions
    {
        public static IEnumerable<T> DeepClones<T>(this IEnumerable<T> items) where T : IDeepCloneable
        {
            // Lazy: each enumeration clones the items anew.
            return items.Select(item => (T) item.DeepClone());
        }
    }
}
