using System.Diagnostics;
using MidiUtils;
using PRIRORA.MidiUtilsLib.MidiTimecode;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.Severity;

namespace MidiUtils
{
  /// <summary>
  /// Assembles complete timecode from hours, minutes (with frame rate)
  /// seconds and frames.
  /// </summary>
  internal static class MtcTimecodeBuilder
  {
    private static readonly SeverityTraceSource trace =
      new SeverityTraceSource("MidiMachineControlMessageProcessor");

    /// <summary>
    /// The order follows the 2-bit rate code in the hours byte: 0 gives 24, 1 gives 25, 2 gives 30
    /// drop-frame and 3 gives 30.
    /// </summary>
    private static readonly CFrameRate[] frameRates = new[]
    {
      new CFrameRate(24, false),
      new CFrameRate(25, false),
      new CFrameRate(30, true),
      new CFrameRate(30, false)
    };

    private const int MaxFrameRateIndex = 3;

    /// <summary>
    /// Frame rate is not received as part of the MTC spec but rather
    /// it is assumed after full timecode is received.  This class
    /// takes the MTC byte received and extracts the frame rate
    /// according to the MTC (Full SysEx) spec - from hours.
    /// </summary>
    /// <param name="hhmmssff">Hours and frame rate flags</param>
    /// <param name="frameRate">Frame rate taken from the flags</param>
    /// <returns>Hours, without flags</returns>
    private static byte ParseFrameRateAndPriroRaHours(byte hhmmssff, out CFrameRate frameRate)
    {
      // Bits 6 and 5 hold the rate code; for example 0x61 gives index 3 (30 fps) with 1 hour.
      // Masking with 0x3 means the index is always 0 to 3.
      byte index = (byte) (hhmmssff >> 5 & 0x3);
      if (index <= MaxFrameRateIndex)
      {
        frameRate = frameRates[index];
      }
      else
      {
        trace.TraceEvent(
          TraceEventType.Error,
          0,
          "Invalid frame rate.");
        frameRate = CFrameRate.DefaultFrameRate;
      }

      // The low 5 bits are the hours, 0 to 23.
      return (byte) (hhmmssff & 0x1F);
    }

    /// <summary>
    /// Static method avoids any risk of accidentally
    /// assuming these messages share any state.
    /// </summary>
    /// <param name="hhRate">Hours and frame rate flags</param>
    /// <param name="mm">Minutes</param>
    /// <param name="ss">Seconds</param>
    /// <param name="ffPriroraFlag">Frames and PRIRORA extended flag</param>
    /// <returns>Time code event args with frame rate and Timecode</returns>
    public static TimecodeAndFrameRateEventArgs MakeTimecodeEventArgs(byte hhRate, byte mm, byte ss, byte ffPriroraFlag)
    {
      CFrameRate frameRate;
      byte hoursOnly = ParseFrameRateAndPriroRaHours(hhRate, out frameRate);
      // Frames are the 5 LSBs: bits 4..0
      byte priroraFlag = (byte) ((ffPriroraFlag & 0b11111));
      var tc = new Timecode(
        frameRate,
        hoursOnly,
        mm,
        ss,
        priroraFlag);
      // Always flagged as a positional locate, including for full-frame MTC messages.
      return new TimecodeAndFrameRateEventArgs(frameRate, tc, true);
    }
  }
}
