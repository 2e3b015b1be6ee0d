namespace PRIRORA.NetworkTypes.TimecodeLib
{
    /// <summary>
    /// A timecode read as hours, minutes, seconds and frames at a given frame rate (the sync card's Locate sends these
    /// four). A timecode kept at another rate has its frames counted again at the given one.
    /// </summary>
    public class TimeFromTimecode
    {
        public TimeFromTimecode(CFrameRate frameRate, Timecode timecode)
        {
            Hours = timecode.Hours;
            Minutes = timecode.Minutes;
            Seconds = timecode.Seconds;
            Frames = timecode.FrameRate == null || timecode.FrameRate.FramesPerSecond == frameRate.FramesPerSecond
                ? timecode.Frames
                : (byte)(timecode.Frames * frameRate.FramesPerSecond / timecode.FrameRate.FramesPerSecond);
        }

        public byte Hours { get; }
        public byte Minutes { get; }
        public byte Seconds { get; }
        public byte Frames { get; }

        /// <summary>"HH:MM:SS:FF", as the cue view models (196) show a cue's transition time.</summary>
        public override string ToString()
        {
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", Hours, Minutes, Seconds, Frames);
        }
    }
}
