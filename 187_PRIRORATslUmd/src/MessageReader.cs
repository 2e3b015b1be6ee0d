/*
 * Parses a received TSL UMD packet in wire order: byte count, version, flags, screen, then display
 * messages until the count is used up. Each Read helper takes a fixed number of bytes from one
 * shared MemoryStream and returns how many it actually got. The stream position is the only state
 * they share, so the calls must run in this order. Multi-byte fields are decoded with BitConverter
 * in host byte order.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using PRIRORA.Severity;

namespace PRIRORA.TslUmd
{
    internal class MessageReader
    {
        #region DEFINES
        #region PRIVATE

        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("TslUmd.MessageReader", SourceLevels.Information);

        #endregion
        #endregion DEFINES

        /// <summary>
        /// If fewer than two bytes remain, the missing bytes stay zero and the return value is
        /// below 2, so a read at the end of the stream gives a count of 0.
        /// </summary>
        internal static int ReadPbcByteCount(MemoryStream ms, out UInt16 pbcByteCount)
        {
            var bytes = new byte[2];
            int numBytesRead = ms.Read(bytes, 0, 2);
            pbcByteCount = BitConverter.ToUInt16(bytes, 0);
            return numBytesRead;
        }

        internal static int ReadVersion(MemoryStream ms, out byte version)
        {
            var bytes = new byte[1];
            int numBytesRead = ms.Read(bytes, 0, 1);
            version = bytes[0];
            return numBytesRead;
        }

        /// <summary>
        /// Bit 0 selects UTF-16 and bit 1 marks screen control data; bits 2 to 7 are copied into
        /// Flags unchanged. If no byte is left, every bit reads false.
        /// </summary>
        internal static int ReadFlags(MemoryStream ms, out Flags flags)
        {
            var bytes = new byte[1];
            int numBytesRead = ms.Read(bytes, 0, 1);
            var ba = new BitArray(bytes);

            bool usingUtfBit = ba[0];
            bool screenControlData = ba[1];
            var reservedBits = new bool[6];
            for (UInt16 i = 0; i < 6; ++i)
            {
                reservedBits[i] = ba[i + 2];
            }
            flags = new Flags(usingUtfBit, screenControlData, reservedBits);
            return numBytesRead;
        }

        internal static int ReadScreen(MemoryStream ms, out UInt16 screen)
        {
            var bytes = new byte[2];
            int numBytesRead = ms.Read(bytes, 0, 2);
            screen = BitConverter.ToUInt16(bytes, 0);
            return numBytesRead;
        }

        /// <summary>
        /// Reads the three two-byte header fields (index, control, length) and then length bytes of
        /// text. It returns the total bytes consumed, which is 0 only when the stream is already
        /// exhausted.
        /// </summary>
        private static int ReadDisplayMessage(MemoryStream ms, bool usingUtf16, out DisplayMessage displayMessage)
        {
            int numBytesRead = 0;
            var bytes = new byte[2];
            numBytesRead += ms.Read(bytes, 0, 2);
            var index = BitConverter.ToUInt16(bytes, 0);

            bytes = new byte[2];
            numBytesRead += ms.Read(bytes, 0, 2);
            var control = BitConverter.ToUInt16(bytes, 0);

            bytes = new byte[2];
            numBytesRead += ms.Read(bytes, 0, 2);
            var length = BitConverter.ToUInt16(bytes, 0);

            var text = string.Empty;
            // Text is read only when the length is from 1 to 2047. Outside that range the text
            // bytes stay in the stream, and the count covers just the six header bytes, so a
            // length of 0 consumes 6 bytes and a valid length of 5 consumes 11.
            if ((length > 0) && (length < 2048))
            {
                bytes = new byte[length];
                numBytesRead += ms.Read(bytes, 0, length);
                // Encoding.Unicode is little-endian UTF-16, so a length of 10 decodes to five
                // characters.
                text = usingUtf16 ? Encoding.Unicode.GetString(bytes) : Encoding.ASCII.GetString(bytes);
            }

            displayMessage = new DisplayMessage(index, control, length, text);
            return numBytesRead;
        }

        internal static UmdMessage ReadUmdMessage(byte[] dataGram)
        {
            var ms = new MemoryStream(dataGram);

            UInt16 pbcByteCount;
            int numBytesRead = ReadPbcByteCount(ms, out pbcByteCount);
            int totalBytesRead = numBytesRead;

            byte version;
            numBytesRead = ReadVersion(ms, out version);
            totalBytesRead += numBytesRead;

            Flags flags;
            numBytesRead = ReadFlags(ms, out flags);
            totalBytesRead += numBytesRead;

            UInt16 screen;
            numBytesRead = ReadScreen(ms, out screen);
            totalBytesRead += numBytesRead;

            // The byte count covers everything after its own two bytes. A count of 14 leaves 10
            // bytes of display data, for example one message with a 6-byte header and 4 text
            // bytes.
            int remainingBytesToRead = pbcByteCount - 1 - 1 - 2; // pbcbytes minus version, flags and screen = number of bytes left to read.

            var displayMessages = new List<DisplayMessage>();
            while (remainingBytesToRead > 0)
            {
                DisplayMessage displayMessage;
                
                // The single flags byte sets the text encoding for every display message in the
                // packet.
                numBytesRead = ReadDisplayMessage(ms, flags.UsingUtf16, out displayMessage);

                // The entry is added before the zero check, so the list also keeps the entry from
                // a read that returned no bytes.
                displayMessages.Add(displayMessage);

                // Zero bytes means the datagram ended before the count ran out; breaking here
                // stops the loop from repeating forever.
                if (numBytesRead == 0)
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, string.Format("Encountered an error reading display messages in datagram after {0} bytes, with {1} bytes still to read.", totalBytesRead, remainingBytesToRead));
                    break;
                }

                totalBytesRead += numBytesRead;
                // If a message reads more bytes than remain, the counter goes negative and the
                // loop ends.
                remainingBytesToRead -= numBytesRead;
            }

            return new UmdMessage(pbcByteCount, version, flags, screen, displayMessages.ToArray());
        }
    }
}
