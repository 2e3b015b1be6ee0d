using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>Where a timecode port takes its timecode from; a port's valid sources combine as flags.</summary>
    [Flags]
    public enum TimecodeSourceNames
    {
        NotSet = 0,
        Midi = 1,
        Reader = 2,
        Rs422 = 4,
        InternalGenerator = 8,
    }

    /// <summary>One timecode port and the source (or the set of valid sources) it is on.</summary>
    [DataContract, ProtoContract]
    public class TimecodeSource
    {
        public TimecodeSource() { }

        public TimecodeSource(int portId, string portName, TimecodeSourceNames source)
        {
            PortId = portId;
            PortName = portName;
            Source = source;
        }

        [DataMember, ProtoMember(1)] public int PortId { get; private set; }
        [DataMember, ProtoMember(2)] public string PortName { get; private set; }
        [DataMember, ProtoMember(3)] public TimecodeSourceNames Source { get; private set; }

        public override string ToString()
        {
            return PortName + " (" + PortId + ") " + Source;
        }
    }
}
