/*
 * Chooses, at type initialization, which MIDI wire format to emit and the byte order for universal
 * packets, then encodes channel messages to match. MidiVersion picks plain MIDI 1.0 bytes or a
 * 4-byte UMP word from the macOS version, and the static constructor fixes UMP byte order from the
 * platform. Helpers also give random MIDI-range values, check the 7-bit data range and concatenate
 * the encodings of several messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using PRIRORA.UtilsLib;
using PRIRORA.TalbeVik;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace PRIRORA.MidiUtilsLib
{
    /// <summary>
    ///Various utilities for working with Midi and various Midi types
    /// </summary>
    public static class MidiUtils
    {
        public enum MidiProtocolVersion
        {
            Unknown = 0,
            VersionOne = 1,
            VersionTwo = 2
        }

        /// <summary>
        /// Set once: version two when ProcessUtil reports Mojave or later, otherwise version one,
        /// so Unknown is never chosen here.
        /// </summary>
        public static readonly MidiProtocolVersion MidiVersion =
            ((ProcessUtil.MacOsVersion >= MacOsVersion.Mojave) ? MidiProtocolVersion.VersionTwo : MidiProtocolVersion.VersionOne);

        private static readonly bool _isUmpLittleEndian;

        static MidiUtils()
        {
            // On Windows UMP words follow the machine's byte order; on any other platform they are
            // laid out big-endian.
            if (ProcessUtil.SoftwarePlatform == SoftwarePlatform.Windows)
            {
                _isUmpLittleEndian = BitConverter.IsLittleEndian;
            }
            else
            {
                _isUmpLittleEndian = false;
            }
        }

        public static bool IsUmpLittleEndian { get { return _isUmpLittleEndian; } }

        public const int UmpWordSize = 4; // 32bit Words used in UMP messages.
        public const int UmpSysExSize = 8; // SysEX is a bit of a special case as it is a 32bit word + a further 64bit word.

        private static readonly Random Rand = new Random();

        public static byte RandomMidiValue()
        {
            // Random.Next excludes its upper bound, so this gives 0–127; RandomHexDigit likewise
            // gives 0–15 and RandomPositiveInteger 0 to int.MaxValue − 1.
            return (byte)Rand.Next(0, 128);
        }

        public static int RandomPositiveInteger()
        {
            return Rand.Next(0, int.MaxValue);
        }

        public static byte RandomHexDigit()
        {
            return (byte)Rand.Next(0, 0x10);
        }

        public static bool ValidMidiValue(int n)
        {
            return (n >= 0 && n < 128);
        }

        public static byte[] MakeChannelMessageByteArray(int msgId, int data1, int? nullableData2 = null)
        {
            bool withData2 = nullableData2 != null;

            if (MidiVersion == MidiProtocolVersion.VersionOne)
            {
                // Version one sends raw bytes: three when data2 is given, two otherwise; each int
                // is cast to byte, keeping only its low 8 bits.
                return withData2
                    ? new byte[] { (byte)msgId, (byte)data1, (byte)nullableData2.Value }
                    : new byte[] { (byte)msgId, (byte)data1 };
            }
            else if (MidiVersion == MidiProtocolVersion.VersionTwo)
            {
                // Always MIDI 2, By defauly, we support conversion from Midi 1 to 2 for ALL CORE midi messages (NoteOn, NoteOff,
                // PitchBend, ControlChange, etc.) So there's no need to do different stuff here
                int data2 = nullableData2 ?? 0;
                // High nibble 2 is the UMP type for MIDI 1.0 channel voice messages and low nibble
                // 0 the group. For status 0x93 with data 0x3C and 0x40, big-endian gives {0x20,
                // 0x93, 0x3C, 0x40} and little-endian {0x40, 0x3C, 0x93, 0x20}.
                byte oneByte = MakeOneByteFromTwoNibbles(2, 0);
                return _isUmpLittleEndian
                    ? new[] { (byte)data2, (byte)data1, (byte)msgId, oneByte }
                    : new[] { oneByte, (byte)msgId, (byte)data1, (byte)data2 };
            }
            else
            {
                throw new InvalidOperationException("Unhandled MIDIVersion.");
            }
        }

        public static byte[] MidiMsgsToBinary(List<MidiMessage> midiMsgs)
        {
            // A lone message's own array is returned as is; otherwise encodings are concatenated
            // in order, and an empty list yields an empty array.
            if (midiMsgs.Count == 1)
            {
                return midiMsgs[0].ToBinary();
            }

            List<byte> newMidiMessage = new List<byte>();
            foreach (MidiMessage msg in midiMsgs)
            {
                newMidiMessage.AddRange(msg.ToBinary());
            }

            return newMidiMessage.ToArray();
        }

        public static byte MakeOneByteFromTwoNibbles(int highOrderNibble, int lowOrderNibble)
        {
            PriroraAssert.Assert((Nibble(highOrderNibble) && Nibble(lowOrderNibble)), "Either highOrderNibble or lowOrderNibble not in valid 4 bit range.");
            // For (2, 0) this gives 0x20; the assert checks each nibble is within 0–15.
            return (byte)((highOrderNibble << 4) | lowOrderNibble);
        }

        private static bool Nibble(int n)
        {
            return (n >= 0) && (n <= 0xF);
        }

    }
}
