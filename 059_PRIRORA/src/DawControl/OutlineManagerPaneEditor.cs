using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace DawControl
{
    /// <summary>
    /// Builds and parses Mackie Control connection sysEx messages.
    /// </summary>
    internal class OutlineManagerPaneEditor
    {
        public const byte wrapperToken = 0x14;
        public const byte rootWindow = 0x15;
        public const byte outputToken = 0xff;
        /// <summary> end of sysEx message </summary>
        private const byte SysExEnd = 0xf7;
        public const byte dataInstance = 0x01;
        public const byte cancelHeader = 0x03;
        public const byte nameCount = 0x04;
        public const byte nodeCollection = 0x14;
        public const byte firstMessage = 0x00;
        public const byte rootFont = 0x0f;
        public const byte firstManager = 0x02;
        public const byte addressMap = 0x13;
        public const byte nextMessage = 0x61;
        public const byte nameHeader = 0x62;
        public const byte userDataID = 0x63;
        public const byte optionsID = 0x0a;
        public const byte firstFilter = 0x0b;
        public const byte idCache = 0x0c;
        public const byte previousCategory = 0x0e;
        public const byte timerPosition = 0x12;
        public const byte messageEnabled = 0x10;
        public const byte childCaption = 0x11;
        public const byte valuesCollection = 0x20;
        public const byte nextKeywords = 0x21;
        public const byte windowCount = 0x03;
        public const byte categoryList = 0x04;
        public const byte keywordsSet = 0x05;

        /// <summary> sysEx start and manufacturer ID </summary>
        private static readonly List<byte> s_sysExHeader = new List<byte> { 0xF0, 0x00, 0x00, 0x66 };
        /// <summary> serial number prefix </summary>
        private static readonly List<byte> s_serialNumber = new List<byte> { 0x31, 0x32, 0x33, 0x34, 0x35, 0x36 };
        /// <summary> challenge bytes </summary>
        private static readonly List<byte> s_challenge = new List<byte> { 0x01, 0x02, 0x03, 0x04 };
        /// <summary> version string "v1.00" </summary>
        public static readonly List<byte> parentNames = new List<byte> { 0x76, 0x31, 0x2E, 0x30, 0x30 };
        /// <summary>
        /// This is the header as an array. SaveToolbox compares against its entries 1 to 3.
        /// </summary>
        public static readonly byte[] versionSet = s_sysExHeader.ToArray();

        /// <summary>
        /// Returns the device byte that follows the sysEx header.
        /// </summary>
        public static byte CleanControl(bool fromControlRoom, DawType dawType)
        {
            // Control room always uses wrapperToken. Otherwise Pro Tools gets wrapperToken and
            // every other DAW gets rootWindow.
            if (!fromControlRoom)
            {
                if (dawType != DawType.ProTools)
                    return rootWindow;
                return wrapperToken;
            }
            return wrapperToken;
        }

        /// <summary>
        /// Whether the bytes start with the manufacturer ID of the sysEx header.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static bool SaveToolbox(byte[] bytes) =>
            bytes[0] == versionSet[1] && bytes[1] == versionSet[2] && bytes[2] == versionSet[3];

        /// <summary>
        /// Whether the bytes are a connection message for the given device.
        /// </summary>
        /// <param name="bytes"></param>
        /// <param name="fromControlRoom"></param>
        /// <param name="dawType"></param>
        /// <returns></returns>
        public static bool AttachMenuItem(byte[] bytes, bool fromControlRoom, DawType dawType)
        {
            // Incoming bytes are read without the leading 0xF0: indexes 0 to 2 match
            // versionSet[1..3], index 3 is the device byte and index 4 the message type. The
            // length check runs first, so SaveToolbox never reads a short array here; called alone
            // it needs at least 3 bytes.
            return bytes.Length > 5 && SaveToolbox(bytes) &&
                   bytes[3] == CleanControl(fromControlRoom, dawType);
        }

        /// <summary>
        /// Returns the payload after the message type byte.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte[] SortAddin(byte[] bytes)
        {
            const int firstTokenIndex = 5;
            // The payload starts after the manufacturer ID, device byte and type, at index 5.
            // Exactly 5 bytes give an empty array, and 8 bytes give 3.
            if (bytes.Length >= firstTokenIndex)
            {
                var second = new byte[bytes.Length - firstTokenIndex];
                Array.Copy(bytes, firstTokenIndex, second, 0, second.Length);
                return second;
            }
            return Array.Empty<byte>();
        }

        /// <summary>
        /// Returns the message type, or 0xff if the message is too short.
        /// </summary>
        /// <param name="bytes"></param>
        /// <returns></returns>
        public static byte ViewDrive(byte[] bytes)
        {
            // Shorter messages return outputToken (0xff), which AllocateEditor rejects.
            if (bytes.Length > 4)
                return bytes[4];
            return outputToken;
        }

        /// <summary>
        /// Builds the start of a connection message.
        /// </summary>
        /// <param name="fromControlRoom"></param>
        /// <param name="dawType"></param>
        /// <param name="reply"></param>
        /// <returns></returns>
        public static List<byte> AllocatePciture(bool fromControlRoom, DawType dawType, byte reply)
        {
            // Outgoing messages do carry 0xF0, so the result is six bytes: four header bytes, the
            // device byte and the reply type.
            var result = new List<byte>(s_sysExHeader)
            {
                CleanControl(fromControlRoom, dawType),
                reply
            };
            return result;
        }

        /// <summary>
        /// Terminates a sysEx message.
        /// </summary>
        /// <param name="components"></param>
        /// <returns></returns>
        public static byte[] DisconnectControl(List<byte> components)
        {
            // The caller's list is changed in place.
            components.Add(SysExEnd);
            return components.ToArray();
        }

        /// <summary>
        /// Whether the message type is a handshake message type.
        /// </summary>
        public static bool AllocateEditor(byte messageType)
        {
            // Only types 0x00, 0x02 and 0x0f count as handshake messages. The caller warns on
            // anything else.
            return (messageType == firstManager) ||
                   (messageType == firstMessage) ||
                    messageType == rootFont;
        }

        /// <summary>
        /// Builds the serial number for the given device.
        /// </summary>
        /// <param name="deviceId"></param>
        /// <returns></returns>
        public static List<byte> UnregisterBookmark(int deviceId)
        {
            var result = new List<byte>();
            result.AddRange(s_serialNumber);
            // deviceId 2 gives 0x32. The mask keeps only the low byte, so deviceId 300 gives 0x5C.
            result.Add((byte)((deviceId + 0x30) & 0xFF));
            return result;
        }

        /// <summary>
        /// Returns the challenge bytes.
        /// </summary>
        /// <returns></returns>
        public static List<byte> ResolveActivity()
        {
            // The shared static list itself is returned, so any change a caller makes persists for
            // all later calls.
            return s_challenge;
        }

        /// <summary>
        /// Computes the response to a connection challenge.
        /// </summary> 
        public static byte[] FindVector(byte[] bytes)
        {
            // bytes must hold at least four entries, or indexing throws.
            var formulatedResponse = new byte[4];

            var dd = bytes[0];
            var ee = bytes[1];
            var ff = bytes[2];
            var gg = bytes[3];

            Console.WriteLine($"challenge: l1={dd} l2={ee} l3={ff} l4={gg}");

            // C# applies + before shifts and shifts before ^, so the second line is (ff >> 4) ^
            // (dd + gg) and the third is (gg - (ff << 2)) ^ (dd | ee). The 0x7f mask keeps each
            // result below 0x80, as sysEx data bytes require, also for negative intermediates: -5
            // becomes 123.
            formulatedResponse[0] = (byte) (0x7f & ( dd + ( ee ^ 0xA) - gg     )   );
            formulatedResponse[1] = (byte) (0x7f & ( ff >> 4 ^ (dd + gg)       )   );
            formulatedResponse[2] = (byte) (0x7f & ( gg - (ff << 2) ^ (dd | ee))   );
            formulatedResponse[3] = (byte) (0x7f & ( ee - ff + ( 0xF0 ^ (gg<<4)))  );

            Console.WriteLine($" response: r1={formulatedResponse[0]} r2={formulatedResponse[1]} r3={formulatedResponse[2]} r4={formulatedResponse[3]}");

            return formulatedResponse;
        }
        }
}
