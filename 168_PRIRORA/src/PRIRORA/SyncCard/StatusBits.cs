using System;

namespace PRIRORA.SyncCard
{
    /// <summary>
    /// Status byte 1: independent transport flags, so several can be set at once.
    /// </summary>
    public class Status1Bits : StatusBits
    {
        [Flags]
        public enum EStatus1Bits : byte
        {
            Stopped = 0x1,
            Cued = 0x2,
            Chase = 0x4,
            Armed = 0x8,

            Locating = 0x10,
            Recording = 0x20,
            NotLocked = 0x40,
            ReverseDirection = 0x80
        }

        public Status1Bits(byte statusBits)
        {
            m_bits = statusBits;
        }

        public byte Bits
        {
            get { return m_bits; }
        }

        public override string ToString()
        {
            return "[" + (EStatus1Bits)Bits + "]";
        }
    }

    /// <summary>
    /// Status byte 2 is split into two parts. The low 3 bits are an enumerated state, not flags;
    /// the upper 5 bits are flags.
    /// </summary>
    public class Status2Bits
    {
        [Flags]
        public enum Status2BitsTopBits : byte
        {
            FullEeEnabled = 0x08,
            RehearseActive = 0x10,
            InsertRecordActive = 0x20,
            Fast = 0x40,
            Slow = 0x80
        }

        /// <summary>
        /// These are values of the low 3 bits, so Normal is 0 and NoComms is 7. Test them with
        /// equality, not as bitmasks.
        /// </summary>
        public enum Staut2BitsBottomBits : byte
        {
            Normal = 0x00,  // Not actually a bit
            Eot = 0x01,
            Sot = 0x02,
            UnusedA = 0x03,
            Local = 0x04,
            NoTape = 0x05,
            UnusedB = 0x06,
            NoComms = 0x07
        }

        readonly byte m_bits;

        public Status2Bits(byte statusBits)
        {
            m_bits = statusBits;
        }

        public Status2BitsTopBits TopBits
        {
            get { return (Status2BitsTopBits)(byte)(m_bits & 0xF8); } // mask out lower 3 bits
        }

        public Staut2BitsBottomBits BottomBits
        {
            get { return (Staut2BitsBottomBits)(byte)(m_bits & 0x07); } // mask out top 5 bits
        }

        public override string ToString()
        {
            return BottomBits + " [" + TopBits + "]";
        }
    }

    /// <summary>
    /// Status byte 3 has two parts. The upper nibble is a frame-rate value and the lower nibble
    /// holds status flags.
    /// </summary>
    public class Status3Bits
    {
        public enum EStatus3Bits : byte
        {
            // No Dropframe
            FrameRate25Ndf = 0x00,
            FrameRate30Ndf = 0x10,
            FrameRate24Ndf = 0x20,

            // Dropframe
            FrameRate25Df = 0x30,
            FrameRate30Df = 0x40,
            FrameRate24Df = 0x50,

            // Bottom status bits
            GoodVideoSyncs = 0x02,
            TimecodeLockedToRef = 0x04,

        }

        // Note:  These are bit masks
        [Flags]
        public enum Status3BitsBottomBits : byte
        {
            UnusedA = 0x01,
            GoodVideoSyncs = 0x02,
            TcLockedToRef = 0x04,
            UnusedB = 0x08
        }

        // Note:  These aren't masks - they are the actual values that appear in the upper 4 bits.
        public enum Status3BitsTopBits : byte
        {
            FrameRate25 = 0x00,
            FrameRate30 = 0x10,
            FrameRate24 = 0x20,
            FrameRate2498 = 0x30,
            FrameRate2997 = 0x40,
            FrameRate2398 = 0x50,
        }

        readonly byte m_bits;

        public Status3Bits(byte statusBits)
        {
            m_bits = statusBits;
        }

        public Status3BitsBottomBits BottomBits
        {
            get { return (Status3BitsBottomBits)(byte)(m_bits & 0x0F); } // mask out top 4 bits
        }

        string TopBitsName
        {
            get
            {
                // The raw upper nibble is shown in hex when it is not a known frame-rate value.
                string name = string.Format("Invalid frame rate data ({0:X2})", (byte)(m_bits & 0xF0));
                if(Enum.IsDefined(typeof(Status3BitsTopBits),(byte)(m_bits & 0xF0)))
                {
                    name = ((Status3BitsTopBits)(byte)(m_bits & 0xF0)).ToString();
                }
                return name;
            }
        }

        public byte Bits
        {
            get { return m_bits; }
        }

        /// <summary>
        /// Values above 0x0F, and the zero frame-rate value, are compared as a whole upper nibble, so only one frame rate matches.
        /// Other smaller values are treated as flags in the lower nibble.
        /// </summary>
        public bool IsBitSet(EStatus3Bits bits)
        {
            // This is a compound value ( frame rate with df flag )
            if((byte)bits > 0x0F || bits == EStatus3Bits.FrameRate25Ndf)
            {
                return (m_bits & 0xF0) == (byte)bits;
            }
            // Otherwise, its a bitmask to test against
            return (m_bits & (byte)bits) != 0x00;
        }

        public override string ToString()
        {
            return "[" + BottomBits + "] " + TopBitsName;
        }
    }
}
