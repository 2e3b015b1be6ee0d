/*
 * Packs a version into one word, with the major in the high 16 bits and the minor in the low 16
 * bits, and unpacks it again. For example, 1.4 becomes 0x00010004.
 */
using System;
using PRIRORA.UtilsLib;

namespace WelveZo.Implementation
{
    internal static class VersionWordExtensions
    {
        public static uint ToWord(this PRIRORA.WelveZo.Version version)
        {
            return (uint)(version.Major << 16| version.Minor);
        }

        public static PRIRORA.WelveZo.Version FromWord(uint word)
        {
            return new PRIRORA.WelveZo.Version(GetMajor(word), GetMinor(word));
        }

        private static ushort GetMajor(uint word)
        {
            return (ushort)(word >> 16);
        }

        private static ushort GetMinor(uint word)
        {
            return (ushort)(word & 65535U);
        }
    }
}
