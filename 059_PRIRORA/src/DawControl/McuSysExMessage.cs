/*
 * Static helpers build and parse MCU-style SysEx frames. A frame is a four-byte header, a
 * device-id byte, a message-id byte and a payload, and a built frame ends with 0xF7. Parsing
 * expects incoming arrays to start after the leading 0xF0: the three bytes compared with header
 * bytes 1–3 come first, then the device id at index 3 and the message id at index 4. Building
 * works in two steps: BuildMessageStart, then the caller appends the payload, then FinishMessage.
 * The class also supplies serial-number and firmware-version bytes and a 4-byte challenge
 * response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace DawControl
{
    class McuSysExMessage
    {
        public const byte MasterDeviceId = 0x14;
        public const byte ExtenderDeviceId = 0x15;
        public const byte NoMessageId = 0xff;

        private const byte SysExEnd = 0xf7; // the accumulated message should ALWAYS end with this value.
        public const byte VersionRequestId = 0x01;
        public const byte ChannelNamesReplyId = 0x03;
        public const byte LcdStringsReplyId = 0x04;
        public const byte FaderTouchId = 0x14;
        public const byte ConnectionQueryId = 0x00;
        public const byte ConnectionConfirmId = 0x0f;

        public const byte ConnectionReplyId = 0x02;
        public const byte OfflineMessageId = 0x13;
        public const byte LogicMetersId = 0x61;
        public const byte LcdMeterMappingId = 0x62;
        public const byte LcdMeterTypeId = 0x63;

        public const byte MeterClearStateId = 0x0a;
        public const byte TimecodeAndBarBeatsDataId = 0x0b;
        public const byte DawTypeInfoId = 0x0c;
        public const byte SurfaceTypeQueryId = 0x0E;
        public const byte ChannelNamesMessageId = 0x12;

        public const byte TimecodeAndBarBeatsMessageId = 0x10;
        public const byte LcdStringsMessageId = 0x11;

        public const byte ChannelMetersMessageId = 0x20;
        public const byte LcdMetersMessageId = 0x21;
        public const byte TimecodeReplyId = 0x03;
        public const byte DawTypeReplyId = 0x04;
        public const byte ConnectionsReplyId = 0x05;

        /// <summary>
        /// The header's byte order matters, because parsing compares incoming bytes with entries
        /// 1–3 by position.
        /// </summary>
        private static readonly List<byte> sysExHeader = new List<byte> { 0xF0, 0x00, 0x00, 0x66 };
        private static readonly List<byte> serialNumberPrefix = new List<byte> { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 };
        private static readonly List<byte> firmwareVersion = new List<byte> { 0x1, 0x2, 0x3, 0x4 };


        public static readonly List<byte> VersionString = new List<byte> { 0x76, 0x31, 0x2E, 0x30, 0x30 };

        public static readonly byte[] SysExHeaderBytes = sysExHeader.ToArray();

        public static byte GetDeviceId(bool isMaster, DawType dawType)
        {
            // A master always uses 0x14. A non-master uses 0x15, except under Nuendo, where it
            // also uses 0x14.
            return isMaster ? (byte)0x14 : dawType != DawType.Nuendo ? (byte)0x15 : (byte)0x14;
        }


        /// <summary>
        /// Indexes 0–2 are read without a length check, so callers must pass at least 3 bytes.
        /// IsMessageForDevice ensures this first.
        /// </summary>
        public static bool HasManufacturerId(byte[] data)
        {
            return data[0] == SysExHeaderBytes[1] && data[1] == SysExHeaderBytes[2] && data[2] == SysExHeaderBytes[3];
        }


        public static bool IsMessageForDevice(byte[] data, bool isMaster, DawType dawType)
        {
            // The length check runs first, and the && short-circuits, so short arrays never reach
            // the unchecked indexing.
            return data.Length > 5 && HasManufacturerId(data) && data[3] == GetDeviceId(isMaster, dawType);
        }


        public static byte[] GetPayload(byte[] data)
        {
            // Anything of 5 bytes or fewer yields an empty payload. For example, a 7-byte array
            // gives the 2 bytes at indexes 5 and 6.
            if (data.Length < 5) return Array.Empty<byte>();
            {
                var outboundData = new byte[data.Length - 5];
                Array.Copy(data, 5, outboundData, 0, outboundData.Length);
                return outboundData;
            }
        }


        public static byte GetMessageId(byte[] data)
        {
            // Arrays too short to hold a message id return 0xFF, the same value as NoMessageId.
            return data.Length > 4 ? data[4] : (byte)0xFF;
        }


        public static List<byte> BuildMessageStart(bool isMaster, DawType dawType, byte messageId)
        {
            // The collection initializer appends the device id and message id after a copy of the
            // full header, including 0xF0.
            return new List<byte>(SysExHeaderBytes) { GetDeviceId(isMaster, dawType), messageId };
        }


        public static byte[] FinishMessage(List<byte> message)
        {
            // The terminator is added to the caller's list itself, so the same list should not be
            // finished twice.
            message.Add(SysExEnd);
            return message.ToArray();
        }


        public static bool IsConnectionMessage(byte messageId)
        {
            // These are the same values as ConnectionReplyId, ConnectionQueryId and
            // ConnectionConfirmId.
            return messageId == 0x02 || messageId == 0x00 || messageId == 0x0F;
        }


        public static List<byte> BuildSerialNumber(int deviceIndex)
        {
            var data = new List<byte>();
            data.AddRange(serialNumberPrefix);
            // 0x30 is added to the index, so index 3 gives 0x33. Values that overflow a byte wrap
            // when cast.
            data.Add((byte)((deviceIndex) + 0x30));
            return data;
        }


        public static List<byte> GetFirmwareVersion()
        {
            // The shared static list is returned, not a copy, so a caller that modifies it changes
            // every later result.
            return firmwareVersion;
        }


        /// <summary>
        /// The challenge must have at least 4 bytes. Each response byte is masked to 7 bits, which
        /// keeps it a valid SysEx data byte. Inputs and outputs are also written to the console.
        /// </summary>
        public static byte[] CalculateChallengeResponse(byte[] challenge)
        {
            var response = new byte[4];
            int l1 = challenge[0], l2 = challenge[1], l3 = challenge[2], l4 = challenge[3];
            Console.WriteLine(string.Format("challenge: l1={0} l2={1} l3={2} l4={3}", l1, l2, l3, l4));
            // + and - bind tighter than ^, and ^ tighter than &, so the mask applies to the whole
            // expression. A negative intermediate keeps only its low 7 bits.
            response[0] = (byte)(0x7f & l1 + (l2 ^ 0xA) - l4);
            response[1] = (byte)(0x7f & ((l3 >> 4) ^ (l1 + l4)));
            response[2] = (byte)(0x7f & (l4 - (l3 << 2) ^ (l1 | l2)));
            response[3] = (byte)(0x7f & (l2 - l3 + (0xf0 ^ (l4 << 4))));
            Console.WriteLine(string.Format(" response: r1={0} r2={1} r3={2} r4={3}", response[0], response[1], response[2], response[3]));
            return response;
        }
    }
}
