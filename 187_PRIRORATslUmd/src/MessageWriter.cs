/*
 * Builds outgoing TSL UMD packets piece by piece. A caller gets the version, flags, screen and
 * each display message from the Build helpers, joins the messages with BuildDisplayMessages, and
 * passes everything to BuildUmdDataPacket, which adds the leading byte count. Multi-byte fields
 * come from BitConverter.GetBytes, so they are in host byte order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.TslUmd
{
    internal static class MessageWriter
    {
        #region DEFINES
        #region PRIVATE

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TslUmd.MessageWriter", SourceLevels.Information);
        private static readonly bool s_isProtocolLittleEndian = TslUmdProtocol.IsLittleEndian;
        private static readonly bool s_isBitConverterLittleEndian;

        #endregion
        #endregion DEFINES

        static MessageWriter()
        {
            s_isBitConverterLittleEndian = BitConverter.IsLittleEndian;
        }

        internal static byte[] BuildPbcMessage(UInt16 totalByteCount)
        {
            return BitConverter.GetBytes(totalByteCount);
        }

        internal static byte BuildVersion()
        {
            // VersionFive is 0, so the version byte on the wire is zero.
            const byte version = TslUmdProtocol.VersionFive;

            return version;
        }

        /// <summary>
        /// Reserved bits are always cleared, so UTF-16 on and screen control off gives 0x01.
        /// </summary>
        internal static byte BuildFlags(bool usingUtf16, bool screenControlData)
        {
            var flags = new Flags(usingUtf16, screenControlData, new bool[6] { false, false, false, false, false, false });

            return flags.ToByte();
        }

        internal static byte[] BuildDisplayControlFlags(TallyState rhTallyLampState, TallyState textTallyState, TallyState lhTallyLampState, byte brightness, bool usingControlData)
        {
            var flags = new DisplayControlFlags(rhTallyLampState, textTallyState, lhTallyLampState, brightness, usingControlData);

            return flags.ToBytes();
        }

        internal static byte[] BuildScreen(UInt16 screen)
        {
            return BitConverter.GetBytes(screen);
        }

        /// <summary>
        /// The layout is index (2 bytes), display control bytes, text length (2 bytes), then the
        /// text. The length counts encoded bytes, not characters, so "AB" in UTF-16 gives a length
        /// of 4.
        /// </summary>
        internal static byte[] BuildDisplayMessage(UInt16 index, byte[] displayControl, bool usingUtf16, string text)
        {
            var indexBytes = BitConverter.GetBytes(index);

            var textBytes = usingUtf16 ? Encoding.Unicode.GetBytes(text) : Encoding.ASCII.GetBytes(text);
            var textLengthBytes = BitConverter.GetBytes((UInt16)textBytes.Length);

            var ms = new MemoryStream();
            ms.Write(indexBytes, 0, indexBytes.Length);
            ms.Write(displayControl, 0, displayControl.Length);
            ms.Write(textLengthBytes, 0, textLengthBytes.Length);
            ms.Write(textBytes, 0, textBytes.Length);

            return ms.ToArray();
        }

        /// <summary>
        /// Messages are joined in list order with no separator, because each one carries its own
        /// length field.
        /// </summary>
        internal static byte[] BuildDisplayMessages(List<byte[]> displayMsgs)
        {
            var ms = new MemoryStream();

            foreach (var displayMsg in displayMsgs)
            {
                ms.Write(displayMsg, 0, displayMsg.Length);
            }

            return ms.ToArray();
        }

        /// <summary>
        /// Returns null when the display data alone is longer than MaxPacketLengthInBytes (2048).
        /// </summary>
        internal static byte[] BuildUmdDataPacket(byte version, byte flags, byte[] screen, byte[] displayMessages)
        {
            var displayMessagesLength = displayMessages.Length;

            if (displayMessagesLength > TslUmdProtocol.MaxPacketLengthInBytes)
            {
                return null;
            }

            // The count leaves out its own two bytes. A single message of 6 header bytes and 5
            // text bytes gives a count of 4 + 11 = 15 and a 17-byte packet.
            var pbcByteCount = (UInt16)(1 + 1 + 2 + displayMessagesLength);  // <-- version + flags + screen
            s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Pbc byte count: {0}", pbcByteCount));

            var pbcBytes = BitConverter.GetBytes(pbcByteCount);
            if (pbcBytes.Length != 2)
            {
                return null;
            }

            var ms = new MemoryStream();
            ms.Write(pbcBytes, 0, pbcBytes.Length);
            ms.WriteByte(version);
            ms.WriteByte(flags);
            ms.Write(screen, 0, screen.Length);
            ms.Write(displayMessages, 0, displayMessagesLength);

            return ms.ToArray();
        }
    }
}
