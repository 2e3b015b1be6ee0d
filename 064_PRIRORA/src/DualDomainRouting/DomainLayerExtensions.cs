/*
 * Extension helpers that set, clear and test the Local bit in a domain's Layers flags, plus a
 * helper that turns a two-item tuple into a lazy sequence. Each layer method asserts that the
 * domain is non-null before touching its flags.
 */
using System;
using System.Collections.Generic;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace DualDomainRouting
{
    internal static class DomainLayerExtensions
    {
        public static void AddLocalLayer(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");
            domain.Layers |= Layers.Local;
        }
        public static void RemoveLocalLayer(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");
            // The AND with the complement clears only the Local bit, so all other layer bits stay
            // as they were.
            domain.Layers &= ~Layers.Local;
        }
        public static bool IsLocal(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");
            return domain.Layers.HasBitFlag(Layers.Local);
        }

        public static bool IsNotLocal(this Domain domain)
        {
            PriroraAssert.Assert(domain != null, "domain != null");
            return !domain.Layers.HasBitFlag(Layers.Local);
        }

        /// <summary>
        /// Because this is an iterator, the null assertion runs only when enumeration starts, not
        /// when the method is called.
        /// </summary>
        public static IEnumerable<T> ToEnumerable<T>(this Tuple<T, T> tuple)
        {
            PriroraAssert.Assert(tuple != null, "tuple != null");
            yield return tuple.Item1;
            yield return tuple.Item2;
        }
    }
}
