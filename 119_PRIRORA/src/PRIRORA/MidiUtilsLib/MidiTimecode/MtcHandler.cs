using System;
using System.Diagnostics;
using MidiUtils;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.MidiUtilsLib.MidiTimecode
{
  /// <summary>
  /// Turns MTC quarter frames, full-frame sys. ex. and MMC Locate messages into FrameReceived
  /// events; every other MIDI input is ignored.
  /// </summary>
  public class MtcHandler : IMidiInterface
  {
    private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(nameof(MtcHandler));

    // See https://midi.org/summary-of-midi-1-0-messages 2023-11-28
    // Quarter frame messages should reach the maximum value (eight full quarter frames)
    // in about 80 ms, but no longer.
    private const int MtcCompletionLimitMs = 80;

    // Used also for locate message
    private readonly TimecodeFrameBuilder timecodeFrameBuilder;

    // Was last message a locate message?
    private int? lastLocate;

    // Throttles error tracing for malformed real-time messages.
    private static readonly HotThrottler MessageErrorThrottler
      = new HotThrottler(
        0.05,
        1000u,
        0.5);

    /// <summary>
    /// Throttles the "ignoring quarter frame" trace; it is reset at every locate so the first
    /// message after one is traced.
    /// </summary>
    private readonly HotThrottler mtcTimeCodeCumulativeGate;

    public MtcHandler()
    {
      timecodeFrameBuilder = new TimecodeFrameBuilder();
      timecodeFrameBuilder.TimecodeReceived += QuarterFrameAssembled;
      mtcTimeCodeCumulativeGate = new HotThrottler(0.1, 1100u, 0.2);
    }

    /// <summary>
    /// Event fired off when full timecode message received 
    /// as either a full frame SysEx message or from the
    /// assembled quarter frame messages.
    /// </summary>
    public event EventHandler<TimecodeAndFrameRateEventArgs> FrameReceived;

    public MidiHandler MidiHandler { get; set; }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveNoteOn(int channel, int note, int velocity)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveNoteOff(int channel, int note, int velocity)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveAfterTouch(int channel, int note, int pressure)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveController(int channel, int controller, int value)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveChannelPressure(int channel, int value)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceivePitchWheel(int channel, int controller, int value)
    {
    }

    public void ReceiveQuarterFrame(byte[] data)
    {
      TraceSource.TraceEvent(TraceEventType.Information, 0,
        "Received QuarterFrame message.");

      // For 80 ms after a locate, quarter frames are dropped so that stale running MTC does not
      // override the located position.
      if (IsRecentlyReceivedMtcLocateMessage())
      {
        if (!mtcTimeCodeCumulativeGate.ShouldThrottle())
        {
          TraceSource.TraceEvent(TraceEventType.Information, 0,
            "Ignoring quarter frame message after having recently received a locate message.");
        }
        return;
      }

      // Clears the locate time once quarter frames are accepted again, so later checks return
      // false without needing the clock.
      lastLocate = null;
      timecodeFrameBuilder.ProcessQuarterFrame(data);
    }

    /// <summary>
    /// Should we ignore quarter frame messages becaues we already
    /// handled a locate message?
    /// </summary>
    /// <returns>true if we should ignore a quarter frame message</returns>
    private bool IsRecentlyReceivedMtcLocateMessage()
    {
      if (!lastLocate.HasValue)
      {
        return false;
      }
      // Environment.TickCount wraps around about every 24.9 days; a negative delta is treated as
      // long expired.
      int delta = Environment.TickCount - lastLocate.Value;
      if (delta < 0)
      {
        // Locate message from 26 days ago...
        delta = int.MaxValue;
      }
      return delta < MtcCompletionLimitMs;
    }

    public void ReceiveRetransmit(byte[] data)
    {
    }

    public void ReceiveRealtimeSystemExclusive(byte[] data)
    {
      // Index 1 is the sys. ex. ID; only real-time messages (0x7F) are handled.
      if (data.Length > 1 && data[1] == SysExTypeEx.RealTimeSysExId)
      {
        // Real-time message minimum size to decode a MTC message type
        if (data.Length < 4)
        {
          if (!MessageErrorThrottler.ShouldThrottle())
          {
            TraceSource.TraceEvent(TraceEventType.Error, 0,
              "Real time system exclusive message has too few bits.");
          }
          return;
        }

        // Sub-IDs 01/01 mean an MTC full-frame message: F0 7F dev 01 01 hr mn sc fr, 8 bytes
        // without the F7 end.
        if (data[2] == 0x01)
        {
          if (data[3] == 0x01)
          {
            TraceSource.TraceEvent(TraceEventType.Information, 0,
              "Received full timecode message.");
            int expectedLength = 8;
            if (data.Length != expectedLength)
            {
              if (!MessageErrorThrottler.ShouldThrottle())
              {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                  $"Full frame message length should be {expectedLength} but is {data.Length}");
              }
              return;
            }
            timecodeFrameBuilder.ProcessFullFrame(data[4], data[5], data[6], data[7]);
          }
        }
        else if (data[3] == 0x44)
        {
          TraceSource.TraceEvent(TraceEventType.Information, 0,
            "Received MMC Locate message.");
          timecodeFrameBuilder.Reset();
          // Real time SysEx message 11 bytes: 
          //     0 : SysEx start 
          //     1 : RealTimeSysExId
          //     2 : real-time message type
          //     3 : MMC Locate (0x44)
          //     4 : MMC Locate (0x06)
          //     5 : MMC Locate (0x05)
          //     6 : hours etc
          //     7 : minutes etc 
          //     8 : seconds
          //     9 : frames etc
          //    10 : SysEx end
          int mmcLocateMessageExpectedLength = 11;
          // A wrong length is only traced; decoding goes ahead as long as indexes 6 to 9 exist.
          if (data.Length != mmcLocateMessageExpectedLength)
          {
            TraceSource.TraceEvent(TraceEventType.Information, 0,
              $"Locate message length should be {mmcLocateMessageExpectedLength} but is {data.Length}");
          }
          // Timecode bytes occupy indexes 6 to 9
          if (data.Length < 10)
          {
            if (!MessageErrorThrottler.ShouldThrottle())
            {
              TraceSource.TraceEvent(TraceEventType.Error, 0,
                "Locate message is too short to contain a timecode.");
            }
            return;
          }
          TimecodeAndFrameRateEventArgs eventArgs =
            MtcTimecodeBuilder.MakeTimecodeEventArgs(data[6], data[7], data[8], data[9]);
          // Recorded before the event is raised, so quarter frames that arrive during handlers are
          // already suppressed.
          lastLocate = Environment.TickCount;
          mtcTimeCodeCumulativeGate.ResetState();
          SendTimecodeEvent(eventArgs);
        }
      }
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceivePriroraSystemExclusive(byte[] data)
    {
    }

    /// <summary>
    /// Interface implementation (not relevant to us for this interface)
    /// </summary>
    public void ReceiveDawSystemExclusive(byte[] data)
    {
    }

    private void QuarterFrameAssembled(object sender, TimecodeAndFrameRateEventArgs eventArgs)
    {
      SendTimecodeEvent(eventArgs);
    }

    private void SendTimecodeEvent(TimecodeAndFrameRateEventArgs eventArgs)
    {
      TraceSource.TraceEvent(TraceEventType.Information, 0,
        string.Format("Sending TimecodeAndFrameRateEventArgs (IsPositionalLocate: {0})",
          eventArgs.IsPositionalLocate));
      // Raised on the caller's thread; a null check guards against having no subscribers.
      FrameReceived?.Invoke(this, eventArgs);
    }
  }
}
