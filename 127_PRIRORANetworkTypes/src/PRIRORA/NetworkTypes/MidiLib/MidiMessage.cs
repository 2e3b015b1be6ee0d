using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MidiLib
{
    /// <summary>A MIDI message as it travels between processes: its raw bytes.</summary>
    [DataContract, ProtoContract]
    public class MidiMessage
    {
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

        public override string ToString()
        {
            return Bytes == null ? "" : System.BitConverter.ToString(Bytes);
        }
    }
}
