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

        /// <summary>From text "HH:MM:SS:FF" (';' or '.' may stand for ':'); text of another form throws FormatException.</summary>
        public Timecode(CFrameRate frameRate, string text)
        {
            string[] parts = text.Split(':', ';', '.');
            if (parts.Length != 4) throw new FormatException("Timecode text is not HH:MM:SS:FF: " + text);
            FrameRate = frameRate;
            Hours = byte.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
            Minutes = byte.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
            Seconds = byte.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture);
            Frames = byte.Parse(parts[3], System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Frames counted from 00:00:00:00 at the frame rate; a drop-frame rate leaves out the two frame numbers each
        /// minute skips, so one frame on is always one more (as ForwardOneFrame steps).
        /// </summary>
        public int FrameNumber
        {
            get
            {
                int totalMinutes = Hours * 60 + Minutes;
                int frameNumber = (totalMinutes * 60 + Seconds) * FrameRate.FramesPerSecond + Frames;
                return FrameRate.DropFrame ? frameNumber - 2 * (totalMinutes - totalMinutes / 10) : frameNumber;
            }
        }

        /// <summary>As ToString, read at the given frame rate (see TimeFromTimecode).</summary>
        public string ToString(eFrameRate frameRate)
        {
            var time = new TimeFromTimecode(new CFrameRate(frameRate), this);
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", time.Hours, time.Minutes, time.Seconds, time.Frames);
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

        // Timecode input actions find their zone by value (IOActionManagement): == and the order
        // follow CompareTo; null equals only null and sorts first.
        private static int Compare(Timecode a, Timecode b)
        {
            if (ReferenceEquals(a, b)) return 0;
            if (ReferenceEquals(a, null)) return -1;
            if (ReferenceEquals(b, null)) return 1;
            return a.CompareTo(b);
        }

        public static bool operator ==(Timecode a, Timecode b) { return Compare(a, b) == 0; }
        public static bool operator !=(Timecode a, Timecode b) { return Compare(a, b) != 0; }
        public static bool operator <(Timecode a, Timecode b) { return Compare(a, b) < 0; }
        public static bool operator >(Timecode a, Timecode b) { return Compare(a, b) > 0; }
    }
}
