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
    }
}
