using System;
using System.Collections.Generic;

namespace PRIRORA.UtilsLib
{
    /// <summary>
    ///     <see cref="PriroraAssert.ForAll{T}"/> called on the items, as assertions write it:
    ///     <c>PriroraAssert.Assert(items.ForAll(i =&gt; i != null))</c>.
    /// </summary>
    public static class EnumerableForAllExtensions
    {
        public static bool ForAll<T>(this IEnumerable<T> items, Func<T, bool> predicate) => PriroraAssert.ForAll(items, predicate);
    }
}
