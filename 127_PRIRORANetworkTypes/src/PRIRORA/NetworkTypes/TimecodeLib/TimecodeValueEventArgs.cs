using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>A timecode value with its frame rate, sent to displays (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class TimecodeValueEventArgs : ValueEventArgs
    {
        public TimecodeValueEventArgs() { }

        public TimecodeValueEventArgs(Timecode timecode)
        {
            Timecode = timecode;
        }

        [DataMember, ProtoMember(1)] public Timecode Timecode { get; private set; }

        public override string ToDisplayString()
        {
            return Timecode == null ? string.Empty : Timecode.ToString();
        }
    }

    /// <summary>The current timecode source and the frame rates it offers (also needs its KnownType/ProtoInclude line on ValueEventArgs).</summary>
    [DataContract, ProtoContract]
    public class TimecodeSourceValueEventArgs : ValueEventArgs
    {
        public TimecodeSourceValueEventArgs() { }

        public TimecodeSourceValueEventArgs(TimecodeSource source)
        {
            Source = source;
        }

        [DataMember, ProtoMember(1)] public TimecodeSource Source { get; private set; }

        [DataMember, ProtoMember(2)] public eFrameRate ValidFrameRates { get; set; }
    }
}
