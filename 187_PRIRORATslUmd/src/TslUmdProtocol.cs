/*
 * Constants describing the TSL UMD version 5 wire layout: field sizes, bit positions within the
 * flags and display control words, and special screen and display addresses.
 */
using System;

namespace PRIRORA.TslUmd
{
    internal class TslUmdProtocol
    {
        internal const bool IsLittleEndian = true;

        /// <summary>
        /// MessageWriter compares this limit with the display data length only, not with the whole
        /// packet.
        /// </summary>
        internal const int MaxPacketLengthInBytes = 2048;

        /// <summary>
        /// The two bytes that open a TCP frame; TslUmdMessageHandler checks the same values as
        /// literals.
        /// </summary>
        internal const byte TcpIpDleCode = 0xFE;
        internal const byte TcpIpStxCode = 0x02;

        internal const UInt16 PbcSizeInBytes = 2;

        internal const byte VersionFive = 0;
        internal const UInt16 VersionSizeInBytes = 1;

        internal const UInt16 FlagsSizeInBytes = 1;
        internal const UInt16 FlagsUsingUtf16Bit = 0;
        internal const UInt16 FlagsScreenControlDataAfterScreenBit = 1;
        internal const UInt16 FlagsReservedBit = 2;
        internal const UInt16 FlagsReservedBitCount = 6;

        internal const UInt16 ScreenSizeInBytes = 2;
        /// <summary>
        /// TslUmdMessageHandler accepts packets with this screen regardless of its configured
        /// screen id.
        /// </summary>
        internal const UInt16 BroadcastScreen = 0xFFFF;

        internal const UInt16 DisplayIndexSizeInBytes = 2;
        internal const UInt16 DisplayIndexMaxAddress = 0xFFFE;
        internal const UInt16 DisplayIndexBroadcastAddress = 0xFFFF;

        internal const UInt16 DisplayControlSizeInBytes = 2;
        /// <summary>
        /// Each tally state and the brightness take two bits starting at these positions, bits 8 to
        /// 14 are reserved, and bit 15 is the control data flag, matching
        /// DisplayControlFlags.ToBytes.
        /// </summary>
        internal const UInt16 DisplayControlRhTallyLampStateBit = 0;
        internal const UInt16 DisplayControlTextTallyStateBit = 2;
        internal const UInt16 DisplayControlLhTallyLampStateBit = 4;
        internal const UInt16 DisplayControlBrightnessBit = 6;
        internal const UInt16 DisplayControlReservedBit = 8;
        internal const UInt16 DisplayControlDataFlagBit = 15;

        internal const UInt16 DisplayDataLengthSizeInBytes = 2;
        internal const UInt16 DisplayDataMaxByteCount = 0xFFFF;

        internal const UInt16 ControlDataBit = 1;
        internal const UInt16 ScreenControlFlagBit = 1;
    }
}
