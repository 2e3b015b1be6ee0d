/*
 * Immutable event payload that pairs a frame rate with a timecode and a flag, all fixed in the
 * constructor and returned unchanged by read-only properties.
 */
using System;
using PRIRORA.NetworkTypes.TimecodeLib;

namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
  public class TimecodeAndFrameRateEventArgs : EventArgs
  {
    private readonly CFrameRate frameRate;
    private readonly Timecode timecode;
    private readonly bool isDynamicTimeline;

    public TimecodeAndFrameRateEventArgs(CFrameRate frameRate, Timecode timecode, bool isPositionalLocate = false)
    {
      this.frameRate = frameRate;
      this.timecode = timecode;
      // Stores the isPositionalLocate argument, which defaults to false; the IsPositionalLocate
      // property returns this field.
      this.isDynamicTimeline = isPositionalLocate;
    }

    public CFrameRate FrameRate
    {
      get { return frameRate; }
    }

    public Timecode Timecode
    {
      get { return timecode; }
    }

    public bool IsPositionalLocate
    {
      get { return isDynamicTimeline; }
    }
  }
}
