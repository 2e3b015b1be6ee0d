/*
 * Converts a Domain to and from three 32-bit words in the order id, index, tier, reading each word
 * big-endian. Encode and Decode must keep that order in step.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class DomainCodec
    {
        public const ushort WordCount = 3;

        public static IEnumerable<uint> Encode(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            yield return (uint) domain.Id;
            yield return domain.Index;
            yield return domain.Tier;
        }

        public static Domain Decode(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            // Words are read in encode order. The id word is cast through int back to DomainId.
            uint[] words = Enumerable.Range(0, WordCount).Select(_ => reader.ReadUInt32BigEndian()).ToArray();
            return Domain.Build(((DomainId)(int)words[0]), words[1], words[2]);
        }
    }
}
