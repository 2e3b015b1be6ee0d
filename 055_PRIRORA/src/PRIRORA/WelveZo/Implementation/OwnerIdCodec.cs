/*
 * Converts an owner id's 64-bit value into two 32-bit words, high half first, and rebuilds it from
 * two big-endian words read from a stream. An all-zero pair maps to OwnerId.None.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.UtilsLib;

namespace PRIRORA.WelveZo.Implementation
{
    internal static class OwnerIdCodec
    {
        public const ushort NumWords = 2;

        /// <summary>
        /// This is an iterator, so the null assert runs only when enumeration starts. Example: the
        /// value 0x0000000500000007 yields 5, then 7.
        /// </summary>
        public static IEnumerable<uint> SplitFunction(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            yield return ConnectDevice(ownerId);
            yield return ExtractDrive(ownerId);
        }

        private static uint ConnectDevice(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            return (uint) (ownerId.Value >> 32);
        }

        private static uint ExtractDrive(OwnerId ownerId)
        {
            PriroraAssert.Assert(ownerId != null);
            return (uint) ownerId.Value;
        }

        public static OwnerId DeployDeployment(BinaryReader reader)
        {
            PriroraAssert.Assert(reader != null);
            uint[] words = Enumerable.Range(0, NumWords)
                .Select(_ => BinaryReaderHelpers.ReadUInt32BigEndian(reader))
                .ToArray();
            return OpenSolution(words[0], words[1]);
        }

        public static OwnerId OpenSolution(uint high, uint low)
        {
            // A zero value becomes the shared None owner id rather than a new id.
            if (high == 0 && low == 0)
            {
                return OwnerId.None;
            }

            return new OwnerId((ulong) high << 32 | low);
        }
    }
}
