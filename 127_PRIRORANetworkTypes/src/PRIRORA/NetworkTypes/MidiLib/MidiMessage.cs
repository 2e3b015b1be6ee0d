using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.MidiLib
{
    /// <summary>A MIDI message as it travels between processes: its raw bytes.</summary>
    [DataContract, ProtoContract]
    public class MidiMessage : IInputActionData, OutputActionLib.IOutputActionData
    {
        /// <summary>A channel message's kind: the high nibble of its status byte.</summary>
        public enum Command : byte
        {
            NoteOff = 0x80,
            NoteOn = 0x90,
            ControlChange = 0xB0,
            ControllerChange = ControlChange,
            ProgramChange = 0xC0,
            // The names the cue output actions (196) use.
            On = NoteOn,
            Off = NoteOff,
            Controller = ControlChange,
        // A system reset (status byte 0xFF), which the event manager's MIDI input source (069) takes as releasing it.
        SystemReset = 0xFF,
        }

        public MidiMessage() { }

        public MidiMessage(byte[] bytes)
        {
            Bytes = bytes;
        }

        [DataMember, ProtoMember(1)] public byte[] Bytes { get; private set; }

        // A message with no bytes cannot be sent.
        public bool Valid
        {
            get { return Bytes != null && Bytes.Length > 0; }
        }

        // Orders by length, then byte by byte; a MIDI input action fires only on an exact match.
        public int CompareTo(object obj)
        {
            var other = obj as MidiMessage;
            if (other == null) return 1;
            byte[] a = Bytes ?? new byte[0], b = other.Bytes ?? new byte[0];
            int c = a.Length.CompareTo(b.Length);
            for (int i = 0; c == 0 && i < a.Length; i++)
                c = a[i].CompareTo(b[i]);
            return c;
        }

        /// <summary>
        /// True when both are the same message apart from the channel: a channel message's status
        /// byte (0x80-0xEF) is compared without its low nibble; all other bytes must match.
        /// </summary>
        public bool SameMessageAnyChannel(MidiMessage other)
        {
            if (other == null || !Valid || !other.Valid || Bytes.Length != other.Bytes.Length) return false;
            byte s1 = Bytes[0], s2 = other.Bytes[0];
            bool channelMessage = s1 >= 0x80 && s1 < 0xF0;
            if (channelMessage ? (s1 & 0xF0) != (s2 & 0xF0) : s1 != s2) return false;
            for (int i = 1; i < Bytes.Length; i++)
                if (Bytes[i] != other.Bytes[i]) return false;
            return true;
        }

        public override string ToString()
        {
            return Bytes == null ? "" : System.BitConverter.ToString(Bytes);
        }

        /// <summary>The channel (0-15) of a channel message: the low nibble of its status byte.</summary>
        public byte Channel
        {
            get { return (byte)(Bytes[0] & 0x0F); }
        }

        /// <summary>A channel message's kind, the high nibble of its status byte; a system message's status byte.</summary>
        public Command GetCommand()
        {
            return (Command)(Bytes[0] < 0xF0 ? Bytes[0] & 0xF0 : Bytes[0]);
        }

        /// <summary>The note number of a note message (its first data byte).</summary>
        public byte GetNote()
        {
            return Bytes[1];
        }

        /// <summary>The velocity of a note message (its second data byte).</summary>
        public byte GetVelocity()
        {
            return Bytes[2];
        }

        /// <summary>The same channel message on another channel (0-15).</summary>
        public MidiMessage CloneOnChannel(byte channel)
        {
            byte[] bytes = (byte[])Bytes.Clone();
            bytes[0] = (byte)((bytes[0] & 0xF0) | (channel & 0x0F));
            return new MidiMessage(bytes);
        }

        /// <summary>A note off on a channel (0-15).</summary>
        public static MidiMessage BuildNoteOff(int channel, byte note, byte velocity)
        {
            return new MidiMessage(new[] { (byte)((byte)Command.NoteOff | (channel & 0x0F)), (byte)(note & 0x7F), (byte)(velocity & 0x7F) });
        }

        /// <summary>A note off on a channel (0-15), with velocity 0.</summary>
        public static MidiMessage BuildNoteOff(int channel, byte note)
        {
            return BuildNoteOff(channel, note, 0);
        }

        /// <summary>A note on on a channel (0-15).</summary>
        public static MidiMessage BuildNoteOn(int channel, byte note, byte velocity)
        {
            return new MidiMessage(new[] { (byte)((byte)Command.NoteOn | (channel & 0x0F)), (byte)(note & 0x7F), (byte)(velocity & 0x7F) });
        }

        /// <summary>A program change on a channel (0-15), to a program 0-127.</summary>
        public static MidiMessage BuildProgramChange(int channel, byte program)
        {
            return new MidiMessage(new[] { (byte)((byte)Command.ProgramChange | (channel & 0x0F)), (byte)(program & 0x7F) });
        }

        /// <summary>A control change on a channel (0-15): a controller number and its value.</summary>
        public static MidiMessage BuildControlChange(int channel, byte controllerNumber, byte value)
        {
            return new MidiMessage(new[] { (byte)((byte)Command.ControlChange | (channel & 0x0F)), (byte)(controllerNumber & 0x7F), (byte)(value & 0x7F) });
        }

        /// <summary>
        /// The channel message (channel 0-15) of a command, from whichever of the values that
        /// command carries; null for a command that is not a note, program or control change.
        /// </summary>
        public static MidiMessage BuildCommonMessage(Command command, int channel, byte note, byte velocity, byte program,
                                                     byte controllerNumber, byte controllerValue)
        {
            switch (command)
            {
                case Command.NoteOff:
                    return BuildNoteOff(channel, note, velocity);
                case Command.NoteOn:
                    return BuildNoteOn(channel, note, velocity);
                case Command.ProgramChange:
                    return BuildProgramChange(channel, program);
                case Command.ControlChange:
                    return BuildControlChange(channel, controllerNumber, controllerValue);
                default:
                    return null;
            }
        }

        /// <summary>The program of a program change (its data byte).</summary>
        public byte GetProgram()
        {
            return Bytes[1];
        }

        /// <summary>The controller number of a control change (its first data byte).</summary>
        public byte GetControllerNumber()
        {
            return Bytes[1];
        }

        /// <summary>The controller value of a control change (its second data byte).</summary>
        public byte GetControllerValue()
        {
            return Bytes[2];
        }

        /// <summary>
        /// True for a control change to controller 120, All Sound Off (a MIDI panic message; the event
        /// manager's MIDI input source, 069, releases on it).
        /// </summary>
        public bool IsControlChangeAllSoundOff()
        {
            return Valid && Bytes.Length >= 3 && GetCommand() == Command.ControlChange && GetControllerNumber() == 120;
        }

        /// <summary>True for a control change to controller 123, All Notes Off (a MIDI panic message, 069).</summary>
        public bool IsControlChangeAllNotesOff()
        {
            return Valid && Bytes.Length >= 3 && GetCommand() == Command.ControlChange && GetControllerNumber() == 123;
        }

        /// <summary>True for a status byte (high bit set); data bytes are 0x00-0x7F.</summary>
        public static bool IsValidStatusByte(byte value)
        {
            return (value & 0x80) != 0;
        }

        /// <summary>
        /// The length in bytes, status byte included, of a message starting with this status byte.
        /// A system exclusive message (0xF0) has no fixed length: true with length 0. False for a
        /// data byte and for the undefined or stray status bytes (0xF4, 0xF5, 0xF7, 0xF9, 0xFD).
        /// </summary>
        public static bool GetMessageLengthForCommand(byte status, out byte length)
        {
            length = 0;
            if (!IsValidStatusByte(status))
            {
                return false;
            }

            if (status < 0xF0)
            {
                // Program change and channel pressure carry one data byte; the others two.
                int kind = status & 0xF0;
                length = (byte)(kind == 0xC0 || kind == 0xD0 ? 2 : 3);
                return true;
            }

            switch (status)
            {
                case 0xF0: // system exclusive: up to its 0xF7
                    return true;
                case 0xF1: // MTC quarter frame
                case 0xF3: // song select
                    length = 2;
                    return true;
                case 0xF2: // song position pointer
                    length = 3;
                    return true;
                case 0xF6: // tune request
                case 0xF8: // the real-time messages
                case 0xFA:
                case 0xFB:
                case 0xFC:
                case 0xFE:
                case 0xFF:
                    length = 1;
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The message that these bytes make, or null when they are not exactly one whole message: a
        /// status byte, then only data bytes, as many as the status needs (a system exclusive
        /// message ends with 0xF7).
        /// </summary>
        public static MidiMessage BuildFromRawBytes(byte[] data)
        {
            if (data == null || data.Length == 0 || !GetMessageLengthForCommand(data[0], out byte length))
            {
                return null;
            }

            int dataEnd = data.Length;
            if (length == 0)
            {
                if (data.Length < 2 || data[data.Length - 1] != 0xF7)
                {
                    return null;
                }

                dataEnd--;
            }
            else if (data.Length != length)
            {
                return null;
            }

            for (int i = 1; i < dataEnd; i++)
            {
                if (IsValidStatusByte(data[i]))
                {
                    return null;
                }
            }

            return new MidiMessage((byte[])data.Clone());
        }
    }
}
