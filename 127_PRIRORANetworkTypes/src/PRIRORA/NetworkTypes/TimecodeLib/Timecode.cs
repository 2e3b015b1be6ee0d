using System;
using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.InputActionLib;

namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>A timecode value as it travels between processes; a timecode input action fires on it.</summary>
    [DataContract, ProtoContract]
    public class Timecode : IInputActionData, ICloneable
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

        /// <summary>A copy whose frame steps leave this one as it is.</summary>
        public object Clone()
        {
            return MemberwiseClone();
        }

        // Drop-frame (30 fps) skips frame numbers 0 and 1 at the start of each minute but every tenth.
        private bool IsFirstFrameOfDroppedMinute
        {
            get { return FrameRate.DropFrame && Seconds == 0 && Minutes % 10 != 0 && Frames == 2; }
        }

        /// <summary>Steps one frame on at the frame rate, carrying into seconds, minutes and hours; 23:59:59 wraps to 00.</summary>
        public void ForwardOneFrame()
        {
            if (++Frames < FrameRate.FramesPerSecond) return;
            Frames = 0;
            if (++Seconds == 60)
            {
                Seconds = 0;
                if (++Minutes == 60)
                {
                    Minutes = 0;
                    Hours = (byte) ((Hours + 1) % 24);
                }
                if (FrameRate.DropFrame && Minutes % 10 != 0) Frames = 2;
            }
        }

        /// <summary>Steps one frame back at the frame rate; 00:00:00:00 wraps to the last frame of 23:59:59.</summary>
        public void BackOneFrame()
        {
            if (Frames > 0 && !IsFirstFrameOfDroppedMinute)
            {
                Frames--;
                return;
            }
            Frames = (byte) (FrameRate.FramesPerSecond - 1);
            if (Seconds-- > 0) return;
            Seconds = 59;
            if (Minutes-- > 0) return;
            Minutes = 59;
            Hours = (byte) ((Hours + 23) % 24);
        }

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
