using System.Collections.Generic;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace PRIRORA.DspIO.Diagnostics
{
    /// <summary>
    /// Helper functions for diagnostics code.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Finds the longest string in the enumerable.
        /// </summary>
        public static string Longest(this IEnumerable<string> strings)
        {
            PriroraAssert.Assert(strings != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(strings, e => e != null));

            // Ties are resolved to the first string of that length in enumeration order; an empty
            // sequence gives null.
            return strings.OrderByDescending(s => s.Length).FirstOrDefault();
        }
    }
}
