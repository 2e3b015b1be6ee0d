// Stand-in for the sync card's interface library: what the card receives (MIDI bytes, GPI input states, timecode
// once a frame), as handed from the card's program to the sync card service.
using System;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.SyncCardInterface
{
    [DataContract]
    public class RawMidiDataEventArgs : EventArgs
    {
        [DataMember] public byte[] RawMidiData { get; set; }

        public override string ToString()
        {
            return RawMidiData == null ? "(none)" : BitConverter.ToString(RawMidiData);
        }
    }

    [DataContract]
    public class GpiInputDataEventArgs : EventArgs
    {
        [DataMember] public GpioCollection GpiInputData { get; set; }

        public override string ToString()
        {
            return GpiInputData?.ToString() ?? "(none)";
        }
    }

    [DataContract]
    public class TimecodeDataEventArgs : EventArgs
    {
        [DataMember] public CFrameRate FrameRate { get; set; }
        [DataMember] public Timecode Timecode { get; set; }

        public override string ToString()
        {
            return Timecode + " @ " + FrameRate;
        }
    }
}
