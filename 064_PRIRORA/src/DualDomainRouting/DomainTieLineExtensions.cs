/*
 * Extension methods that use the Layer2 bit of a domain's Layers as the active-tie-line mark, plus
 * a helper that turns a two-item tuple into a sequence.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace DualDomainRouting
{
    internal static class DomainTieLineExtensions
    {
        public static void LabelActiveTieLines(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");

            // Bitwise OR sets only Layer2 and leaves every other layer flag as it was.
            domain.Layers |= Layers.Layer2;
        }

        public static void UnLabelActiveTieLines(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");

            // AND with the complement clears only Layer2.
            domain.Layers &= ~Layers.Layer2;
        }

        public static bool IsLabelledAsActiveTieLine(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");

            return domain.Layers.HasBitFlag(Layers.Layer2);
        }

        public static bool IsNotLabelledAsActiveTieLine(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");

            return !domain.Layers.HasBitFlag(Layers.Layer2);
        }

        /// <summary>
        /// Iterator method: the null assertion runs on first enumeration, not at the call, and
        /// items come out as Item1 then Item2.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this Tuple<T, T> tuple)
        {
            PriroraAssert.Assert(tuple != null, "tuple != null");

            yield return tuple.Item1;

            yield return tuple.Item2;
        }
    }
}
