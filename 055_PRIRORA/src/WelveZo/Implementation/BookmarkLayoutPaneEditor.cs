/*
 * Carries a Domain as three 32-bit words (id, index, tier) and rebuilds it through Domain.Build
 * from three big-endian words read in that same order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class BookmarkLayoutPaneEditor
    {
        public const ushort NumWords = 3;

        public static IEnumerable<uint> SplitFunction(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            // The id is cast to uint here and cast back to DomainId on decode.
            yield return (uint) domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }

        public static Domain ConnectDevice(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            uint[] words = Enumerable.Range(0, NumWords)
                .Select(_ => BinaryReaderHelpers.ReadUInt32BigEndian(reader))
                .ToArray();
            return Domain.Build((DomainId) words[0], words[1], words[2]);
        }
    }
}
