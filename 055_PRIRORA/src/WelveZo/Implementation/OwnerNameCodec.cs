/*
 * Packs an owner name's ASCII bytes into eight 32-bit words and unpacks them. Decode returns null
 * when OwnerName.BytesDefineValidName rejects the decoded bytes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class OwnerNameCodec
    {
        public const ushort WordCount = 8;

        public static IEnumerable<uint> Encode(OwnerName name)
        {
            PriroraAssert.Assert(name!=null);
            return Enumerable.Range(0, WordCount).Select(index =>
            {
                byte[] word = new byte[4];
                // AsciiBytes must hold at least 32 bytes, or Array.Copy throws for the later
                // words.
                Array.Copy(name.AsciiBytes,index*4,word,0,4);
                 // On a little-endian host, reversing before converting makes the first character
                 // the most significant byte: 'A','B','C','D' become 0x41424344.
                 Array.Reverse(word);
                 return BitConverter.ToUInt32(word,0);                
            });
        }

        public static OwnerName Decode(BinaryReader reader, out byte[] bytes)
        {
            PriroraAssert.Assert(reader!=null);
            // Inverse of Encode on a little-endian host: 0x41424344 becomes GetBytes
            // [44,43,42,41], reversed to 'A','B','C','D', giving 32 bytes in all.
            bytes = Enumerable.Range(0,WordCount)
                .SelectMany(_ => BitConverter.GetBytes(reader.ReadUInt32BigEndian()).Reverse())
                .ToArray();
            if (!OwnerName.BytesDefineValidName(bytes))
            {
                // The raw bytes still reach the caller through the out parameter, so a rejected
                // name can be reported.
                return null;
            }
            return new OwnerName(bytes);
        }

    }
}
