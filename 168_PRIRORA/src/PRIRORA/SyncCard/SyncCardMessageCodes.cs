/*
 * Defines the sync card message framing and the message type codes, and checks received messages
 * against them. A message is a three-byte header of STX, data type and payload length, then up to
 * 252 data bytes and a trailing checksum byte. Commands, requests and core or download codes sit
 * below 0x80 and are not in the receive set. The 20 receive types from 0x80 up each have a minimum
 * and a maximum data length. The length lookups throw KeyNotFoundException for any other type, so
 * ValidRxMessageType should pass first.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.SyncCard
{
    public static class SyncCardMessageCodes
    {
        public const int SyncCardMsgHeaderLength = 3;
        public const int MaxPacketSize = 256;
        /// <summary>
        /// 256 - 1 - 3 = 252: the packet size less the header and one checksum byte, which CheckCrc
        /// reads just after the payload. Every variable-length type uses this value as its maximum.
        /// </summary>
        public const byte MaxDataCount = MaxPacketSize - 1 - SyncCardMsgHeaderLength;

        /// <summary>
        /// Byte positions within the header.
        /// </summary>
        public const int StxByteIndex = 0x00;
        public const int DataTypeIndex = 0x01;
        public const int PayloadLengthIndex = 0x02;

        /// <summary>
        /// Generic and direct command codes, 0x00 to 0x09.
        /// </summary>
        public const byte GenericMasterCommand = 0x00;
        public const byte GenericRS422Command = 0x01;
        public const byte GenericMidiCommand = 0x02;
        public const byte GpioOpData = 0x03;
        public const byte DirectRS422Command = 0x04;
        public const byte DirectMidiCommand = 0x05;
        public const byte WriteEEPROMData = 0x06;
        public const byte ResetErrorFlag = 0x07;
        public const byte ResetEEPROM = 0x08;
        public const byte QuarterFrameMessage = 0x09;

        /// <summary>
        /// Request codes 0x20 to 0x2B; each receive type named after a request sits 0x60 above it,
        /// for example RequestMainStatus 0x20 and CurrentMainStatus 0x80.
        /// </summary>
        public const byte RequestMainStatus = 0x20;
        public const byte RequestConfigData = 0x21;
        public const byte RequestGpiInData = 0x22;
        public const byte RequestTCReadPos = 0x23;
        public const byte RequestTCGenPos = 0x24;
        public const byte RequestRS422Pos = 0x25;
        public const byte RequestRS422Name = 0x26;
        public const byte RequestErrorMessage = 0x27;
        public const byte RequestGenTrackArm = 0x28;
        public const byte RequestRS422TrackArm = 0x29;
        public const byte RequestMidiTrackArm = 0x2A;
        public const byte RequestGeneralStatus = 0x2B;

        /// <summary>
        /// Core and program-download codes; RequestCoreStatus 0x70 pairs with CurrentCoreStatus
        /// 0xF0.
        /// </summary>
        public const byte RequestCoreStatus = 0x70;
        public const byte EnableMainProgram = 0x71;
        public const byte EnableProgDownload = 0x72;
        public const byte DownloadProgData = 0x73;
        public const byte FinishProgDownload = 0x74;
        public const byte ResetCard = 0x75;

        /// <summary>
        /// Receive types; every one of them is listed in sValidMessageTypes and in both length
        /// tables.
        /// </summary>
        public const byte CurrentMainStatus = 0x80;
        public const byte ConfigData = 0x81;
        public const byte GpioData = 0x82;
        public const byte TCReaderPosData = 0x83;
        public const byte TCGenPosData = 0x84;
        public const byte RS422MachinePosData = 0x85;
        public const byte RS422MachineIdName = 0x86;
        public const byte LastErrorMessage = 0x87;
        public const byte GenTrackArmData = 0x88;
        public const byte RS422TrackArmData = 0x89;
        public const byte MidiTrackArmData = 0x8A;
        public const byte GeneralStatusData = 0x8B;
        public const byte VideoData = 0x8C;
        public const byte NewRawMidiRxData = 0x8D;
        public const byte OncePerFrameData = 0x90;
        public const byte RawRS422RxData = 0x91;
        public const byte RawMidiRxData = 0x92;
        public const byte QuarterFrameData = 0x93;
        public const byte CurrentCoreStatus = 0xF0;
        public const byte SystemCommand = 0xFF;

        /// <summary>
        /// Matches the fixed GpioData length of 4 in the length tables.
        /// </summary>
        public const byte GpiDataLength = 4;

        /// <summary>
        /// Exactly the 20 receive types; any other byte fails ValidRxMessageType.
        /// </summary>
        static readonly System.Collections.Generic.HashSet<byte> sValidMessageTypes =
            new System.Collections.Generic.HashSet<byte>
            {
                CurrentMainStatus,
                ConfigData,
                GpioData,
                TCReaderPosData,
                TCGenPosData,
                RS422MachinePosData,
                RS422MachineIdName,
                LastErrorMessage,
                GenTrackArmData,
                RS422TrackArmData,
                MidiTrackArmData,
                GeneralStatusData,
                VideoData,
                NewRawMidiRxData,
                OncePerFrameData,
                RawRS422RxData,
                RawMidiRxData,
                QuarterFrameData,
                CurrentCoreStatus,
                SystemCommand
            };

        /// <summary>
        /// Upper bound on data bytes per type; equal to the minimum for fixed-length types.
        /// </summary>
        static readonly System.Collections.Generic.Dictionary<byte, byte> sMessageMaxDataBytes =
            new Dictionary<byte, byte>
            {
                {CurrentMainStatus, 5},
                {ConfigData, 9},
                {GpioData, 4},
                {TCReaderPosData, 4},
                {TCGenPosData, 4},
                {RS422MachinePosData, 4},
                {RS422MachineIdName, 8},
                {LastErrorMessage, 252},
                {GenTrackArmData, 252},
                {RS422TrackArmData, 252},
                {MidiTrackArmData, 252},
                {GeneralStatusData, 1},
                {VideoData, 6},
                {NewRawMidiRxData, 252},
                {OncePerFrameData, 8},
                {RawRS422RxData, 252},
                {RawMidiRxData, 252},
                {QuarterFrameData, 1},
                {CurrentCoreStatus, 5},
                {SystemCommand, 1}
            };


        //
        // The following minimum data bytes allow for message version
        // changes in the future.
        //
        static readonly System.Collections.Generic.Dictionary<byte, byte> sMessageMinDataBytes =
            new Dictionary<byte, byte>
            {
                {CurrentMainStatus, 5},
                {ConfigData, 9},
                {GpioData, 4},
                {TCReaderPosData, 4},
                {TCGenPosData, 4},
                {RS422MachinePosData, 4},
                {RS422MachineIdName, 8},
                {LastErrorMessage, 1},
                {GenTrackArmData, 1},
                {RS422TrackArmData, 1},
                {MidiTrackArmData, 1},
                {GeneralStatusData, 1},
                {VideoData, 6},
                {NewRawMidiRxData, 1},
                {OncePerFrameData, 8},
                {RawRS422RxData, 1},
                {RawMidiRxData, 1},
                {QuarterFrameData, 1},
                {CurrentCoreStatus, 5},
                {SystemCommand, 1}
            };

        /// <summary>
        /// Used as the gate before any length lookup, since the tables hold only these types.
        /// </summary>
        public static bool ValidRxMessageType(byte messageType)
        {
            return sValidMessageTypes.Contains(messageType);
        }

        /// <summary>
        /// Rejects counts outside the per-type range: OncePerFrameData needs exactly 8, while
        /// LastErrorMessage accepts 1 to 252. Zero always fails, because every minimum is at least
        /// 1.
        /// </summary>
        public static bool ValidRxMessageDataCount(byte datatype, byte dataCount)
        {
            if (dataCount > sMessageMaxDataBytes[datatype])
            {
                return false;
            }
            if (dataCount < sMessageMinDataBytes[datatype])
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when the minimum equals the maximum: OncePerFrameData (8 and 8) is fixed,
        /// LastErrorMessage (1 and 252) is not.
        /// </summary>
        public static bool FixedLengthMessage(byte datatype)
        {
            return (sMessageMaxDataBytes[datatype] == sMessageMinDataBytes[datatype]);
        }

        /// <summary>
        /// Throws KeyNotFoundException for a type outside the receive set, as does
        /// MinBytesInMessage.
        /// </summary>
        public static byte MaxBytesInMessage(byte dataType)
        {
            return sMessageMaxDataBytes[dataType];
        }

        public static byte MinBytesInMessage(byte dataType)
        {
            return sMessageMinDataBytes[dataType];
        }

    }
}
