using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>A timecode value as it travels between processes; a timecode input action fires on it.</summary>
    [DataContract, ProtoContract]
    public class Timecode : IInputActionData
    {
        public Timecode() { }

        public Timecode(CFrameRate frameRate, byte hours, byte minutes, byte seconds, byte frames)
        {
            FrameRate = frameRate;
            Hours = hours;
            Minutes = minutes;
            Seconds = seconds;
            Frames = frames;
        }

        [DataMember, ProtoMember(1)] public CFrameRate FrameRate { get; private set; }
        [DataMember, ProtoMember(2)] public byte Hours { get; private set; }
        [DataMember, ProtoMember(3)] public byte Minutes { get; private set; }
        [DataMember, ProtoMember(4)] public byte Seconds { get; private set; }
        [DataMember, ProtoMember(5)] public byte Frames { get; private set; }

        // Orders by position in the day; the frame rate takes no part.
        public int CompareTo(object obj)
        {
            if (!(obj is Timecode other)) return 1;
            int c = Hours.CompareTo(other.Hours);
            if (c == 0) c = Minutes.CompareTo(other.Minutes);
            if (c == 0) c = Seconds.CompareTo(other.Seconds);
            if (c == 0) c = Frames.CompareTo(other.Frames);
            return c;
        }

        public override bool Equals(object obj)
        {
            return obj is Timecode && CompareTo(obj) == 0;
        }

        public override int GetHashCode()
        {
            return ((Hours * 60 + Minutes) * 60 + Seconds) * 100 + Frames;
        }

        public override string ToString()
        {
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", Hours, Minutes, Seconds, Frames);
        }
    }
}
