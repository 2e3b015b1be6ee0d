/*
 * Helpers for 6-byte hardware addresses: formatting as colon-separated uppercase hex pairs, and
 * reading six consecutive bytes from an RxMessage into a PhysicalAddress.
 */
using System.Net.NetworkInformation;
using AudioEngine;

namespace PRIRORA.AudioEngineLib
{
    public static class PhysicalAddressExtensions
    {
        internal const int AddressLength = 6;

        internal static string ToColonSeparatedString(this PhysicalAddress address)
        {
            byte[] bytes = address.GetAddressBytes();
            // Example: bytes 00 1A 2B 3C 4D 5E give "00:1A:2B:3C:4D:5E"; bytes 0 to 5 are indexed
            // directly, so a shorter address throws IndexOutOfRangeException and extra bytes are
            // ignored.
            return string.Format("{0:X2}:{1:X2}:{2:X2}:{3:X2}:{4:X2}:{5:X2}", bytes[0], bytes[1], bytes[2], bytes[3], bytes[4], bytes[5]);
        }

        internal static PhysicalAddress ReadPhysicalAddress(RxMessage message)
        {
            byte[] bytes = new byte[AddressLength];
            for (int i = 0; i < AddressLength; i++)
            {
                bytes[i] = message.ReadByte();
            }
            return new PhysicalAddress(bytes);
        }
    }
}
