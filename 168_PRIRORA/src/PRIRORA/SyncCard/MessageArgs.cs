/*
 * Event argument types that each decode the data bytes of one received sync card message into
 * read-only fields. Constructors read the array at fixed offsets without checking its length, so
 * callers must pass at least the bytes each type reads. Two-byte numbers are little-endian.
 * OncePerFrameDataEventArgs derives its frame rate from its own Status-3 byte and feeds it to
 * TimecodeConvert, while TimecodePositionEventArgs takes the frame rate from the caller.
 */
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.UtilsLib;
using System;
using System.Text;

namespace PRIRORA.SyncCard
{
    using Tc = PRIRORA.NetworkTypes.TimecodeLib.Timecode;

    public class ConfigDataEventArgs : EventArgs
    {
        readonly byte m_Offset;
        readonly byte[] m_Data;

        public ConfigDataEventArgs(byte[] data)
        {
            // Byte 0 is the offset and bytes 1 to 8 are copied, so data must hold at least 9
            // bytes, which is the fixed ConfigData length in SyncCardMessageCodes.
            m_Offset = data[0];
            m_Data = new byte[8];
            for (int i = 0; i < 8; i++)
            {
                Data[i] = data[i + 1];
            }
        }

        public byte Offset
        {
            get { return m_Offset; }
        }

        public byte[] Data
        {
            get { return m_Data; }
        }
    }

    /// <summary>
    ///     Current Core Status
    /// </summary>
    public class CurrentCoreStatusEventArgs : EventArgs
    {
        readonly int m_Revision;
        readonly int m_BuildDate;
        readonly Status1Bits m_Status;

        public CurrentCoreStatusEventArgs(byte[] data)
        {
            // Little-endian: data[0] = 0x34 and data[1] = 0x12 give 0x34 + 0x1200 = 0x1234 (4660).
            // Byte 4 is the Status-1 byte, so five bytes are read in all.
            m_Revision = data[0] + (data[1] << 8);
            m_BuildDate = data[2] + (data[3] << 8);
            m_Status = new Status1Bits(data[4]);
        }

        public int Revision
        {
            get { return m_Revision; }
        }

        public int BuildDate
        {
            get { return m_BuildDate; }
        }

        public Status1Bits Status1
        {
            get { return m_Status; }
        }
    }

    /// <summary>
    ///     Current Main Status
    /// </summary>
    // hex: 80
    public class CurrentMainStatusEventArgs : EventArgs
    {
        readonly int m_Revision;
        readonly int m_Build;
        readonly StatusMBits m_StatusM;

        public CurrentMainStatusEventArgs(byte[] data)
        {
            // Same layout as the core status: two little-endian words, then one status byte.
            m_Revision = data[0] + (data[1] << 8);
            m_Build = data[2] + (data[3] << 8);
            m_StatusM = new StatusMBits(data[4]);
        }

        public int Revision
        {
            get { return m_Revision; }
        }

        public int Build
        {
            get { return m_Build; }
        }

        public StatusMBits StatusM
        {
            get { return m_StatusM; }
        }
    }

    public class GeneralStatusDataEventArgs : EventArgs
    {
        readonly StatusGBits m_StatusG;

        public GeneralStatusDataEventArgs(byte[] data)
        {
            m_StatusG = new StatusGBits(data[0]);
        }

        public StatusGBits StatusG
        {
            get { return m_StatusG; }
        }
    }

    public class LastErrorMessageEventArgs : EventArgs
    {
        readonly int m_ErrorNumber;
        readonly string m_ErrorName;

        public LastErrorMessageEventArgs(byte[] data)
        {
            m_ErrorNumber = data[0];
            // Byte 0 is the error number and every remaining byte is read as ASCII, so a one-byte
            // message gives an empty name.
            m_ErrorName = Encoding.ASCII.GetString(data, 1, data.Length - 1);
        }

        public int ErrorNumber
        {
            get { return m_ErrorNumber; }
        }

        public string ErrorName
        {
            get { return m_ErrorName; }
        }

        public override string ToString()
        {
            return string.Format("Error #{0} \"{1}\"", ErrorNumber, ErrorName);
        }
    }

    public class OncePerFrameDataEventArgs : EventArgs
    {
        readonly Tc m_Timecode;
        readonly CFrameRate m_FrameRate;
        readonly byte m_Tally;

        readonly Status1Bits m_Status1;
        readonly Status2Bits m_Status2;
        readonly Status3Bits m_Status3;

        public OncePerFrameDataEventArgs(byte[] data)
        {
            // Status-3 is decoded first because the frame rate comes from it and the timecode
            // conversion needs that rate; the converter receives the whole array, while bytes 4 to
            // 7 are read here.
            m_Status3 = new Status3Bits(data[7]);
            m_FrameRate = FrameRateConvert.FrameRateFromStatusBits(Status3);
            m_Timecode = TimecodeConvert.SyncCardDataToTimecode(FrameRate, data);
            m_Tally = data[4];
            m_Status1 = new Status1Bits(data[5]);
            m_Status2 = new Status2Bits(data[6]);
        }

        public Tc Timecode
        {
            get { return m_Timecode; }
        }
        public CFrameRate FrameRate
        {
            get { return m_FrameRate; }
        }

        public byte Tally
        {
            get { return m_Tally; }
        }

        public string TallyName
        {
            get
            {
                // Starts as the hex text and is replaced by the member name when the tally byte is
                // defined in GenericCommands; for example, a tally of 0x3C that is not defined
                // there gives "Invalid tally (0x3C)".
                var tallyName = string.Format("Invalid tally (0x{0:X2})", Tally);

                if(Enum.IsDefined(typeof(GenericCommands), Tally) == true)
                {
                    tallyName = ((GenericCommands)Tally).ToString();
                }

                return tallyName;
            }
        }


        public Status1Bits Status1
        {
            get { return m_Status1; }
        }

        public Status2Bits Status2
        {
            get { return m_Status2; }
        }

        public Status3Bits Status3
        {
            get { return m_Status3; }
        }

        public void Show(string preamble)
        {
            // Writes every decoded field to the console, each line prefixed with preamble.
            Console.WriteLine(preamble + "Selected master position: " + Timecode.ToString(FrameRate.ToEnum()));
            Console.WriteLine(string.Format("{0}Frame rate: {1}", preamble, FrameRate.ToEnum()));
            Console.WriteLine(preamble + "Current master tally: " + TallyName);
            Console.WriteLine(string.Format("{0}Status-1: {1}", preamble, Status1));
            Console.WriteLine(string.Format("{0}Status-2: {1}", preamble, Status2));
            Console.WriteLine(string.Format("{0}Status-3: {1}", preamble, Status3));
        }
    }

    public class QuarterFrameTimingEventArgs : EventArgs
    {
        readonly int m_FrameQuadrant;

        public QuarterFrameTimingEventArgs(byte[] data)
        {
            m_FrameQuadrant = data[0];
        }

        public int FrameQuadrant
        {
            get { return m_FrameQuadrant; }
        }
    }

    public class RawDataEventArgs : EventArgs
    {
        readonly byte[] m_Data;

        public RawDataEventArgs(byte[] data, int lenght)
        {
            // Only the first lenght bytes are copied into a new array, so later changes to the
            // source buffer do not reach these args.
            m_Data = new byte[lenght];
            Array.Copy(data, Data, lenght);
        }

        public byte[] Data
        {
            get { return m_Data; }
        }

        public override string ToString()
        {
            // Trailing newline characters from the hex dump are trimmed.
            return HexDump.Dump(Data).TrimEnd(System.Environment.NewLine.ToCharArray());
        }
    }

    public class Rs422MachineIdNameEventArgs : EventArgs
    {
        readonly int m_Id;
        readonly string m_Name;

        public Rs422MachineIdNameEventArgs(byte[] data)
        {
            // A two-byte little-endian id, then six ASCII name bytes: eight bytes in all, the
            // fixed RS422MachineIdName length.
            m_Id = data[0] + (data[1] << 8);
            m_Name = Encoding.ASCII.GetString(data, 2, 6);
        }

        public int Id
        {
            get { return m_Id; }
        }

        public string Name
        {
            get { return m_Name; }
        }
    }

    public class SystemCommandEventArgs : EventArgs
    {
        /// <summary>
        /// Values of the single data byte of a SystemCommand message.
        /// </summary>
        public static class SystemCommands
        {
            // System commands
            public const byte Ack = 0x00;
            public const byte SendNextData = 0x01;
            public const byte NakCore = 0x02;
            public const byte NakDownload = 0x03;
            public const byte NakMain = 0x04;
        }

        readonly byte m_SysCommand;

        public SystemCommandEventArgs(byte[] data)
        {
            m_SysCommand = data[0];
        }

        public byte SysCommand
        {
            get { return m_SysCommand; }
        }
    }

    public class TimecodePositionEventArgs : EventArgs
    {
        readonly Tc m_Timecode;

        public TimecodePositionEventArgs(byte[] data, CFrameRate frameRate)
        {
            // The frame rate comes from the caller, not from the payload, and drives the
            // conversion.
            m_Timecode = TimecodeConvert.SyncCardDataToTimecode(frameRate, data);
        }

        public Tc Timecode
        {
            get { return m_Timecode; }
        }
    }

    public class TrackArmDataEventArgs : EventArgs
    {
        public enum ArmedStatus
        {
            NotArmed = 0x00,
            Armed = 0x01,
            Unknown = 0x02
        };
        readonly TrackArmStatusBits m_Status;
        readonly byte[] m_Tracks;

        /// <summary>
        /// Byte 0 counts the bytes after it: the status byte (byte 1) and the track bytes from byte
        /// 2, so the array holds data[0] - 1 bytes. A count of 0 would give a negative size and throw.
        /// </summary>
        public TrackArmDataEventArgs(byte[] data)
        {
            int dataCount = data[0] - 1;
            m_Status = new TrackArmStatusBits(data[1]);
            m_Tracks = new byte[dataCount];
            for (int i = 0; i < dataCount; i++)
            {
                Tracks[i] = data[i + 2];
            }
        }

        public TrackArmStatusBits Status
        {
            get { return m_Status; }
        }

        public byte[] Tracks
        {
            get { return m_Tracks; }
        }

        /// <summary>
        /// Tracks 1 to 64 map to bits, least significant bit first: track 10 becomes index 9, which
        /// is byte 9 / 8 = 1, bit 9 % 8 = 1. Numbers outside 1 to 64 give Unknown. Tracks must be
        /// long enough for the byte picked, or indexing throws.
        /// </summary>
        public ArmedStatus IsTrackArmed(int trackNumber)
        {
            ArmedStatus toReturn;
            if (trackNumber < 1 || trackNumber > 64)
            {
                toReturn = ArmedStatus.Unknown;
            }
            else
            {
                trackNumber--;// Convert to zero based indexing
                var isArmed = ((Tracks[trackNumber/8] >> trackNumber%8) & 0x01) != 0x00;

                toReturn = (ArmedStatus)(isArmed == false ? 0x00 : 0x01);
            }
            return toReturn;
        }
    }
}
