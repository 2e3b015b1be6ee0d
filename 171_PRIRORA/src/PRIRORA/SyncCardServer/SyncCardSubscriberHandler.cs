/*
 * Connects one surface's subscribers to SyncCardServiceManager in both directions. Outgoing calls
 * (MIDI, GPI outputs, frame rate, timecode source) record the value as "last sent" and are
 * forwarded with this handler's surface id. Incoming MIDI, GPI and timecode data is recorded as
 * "last received" and passed to subscribers as events. MIDI and GPI events are raised directly by
 * the Raise methods, while timecode is placed on a queue whose callback raises
 * TimecodeDataArrived. ResendValues replays the stored source, frame rate and GPI outputs on a
 * background task, and Show prints every stored value to the console.
 */
using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.UtilsLib;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PRIRORA.SyncCardServer
{
  /// <summary>
  /// Methods or properties here are called from outside our service (normally from Service subscribers)!
  /// </summary>
  public class SyncCardSubscriberHandler : ISyncCard
  {
    static private readonly SeverityTraceSource s_trace = new SeverityTraceSource(nameof(SyncCardSubscriberHandler));

    public SyncCardSubscriberHandler(SurfaceId surfaceId, SyncCardServiceManager seviceManager)
    {
      _surfaceId = surfaceId;
      _serviceManager = seviceManager;
      // The queue hands each enqueued item to DispatchTimecodeData; the surface id in its name
      // tells queues for different surfaces apart in traces, and the depth is capped at 300
      // entries.
      _timecodeQueue = new PcDataQueue<TimecodeDataEventArgs>("Timecode Queue For " + surfaceId.ToString(), s_trace, DispatchTimecodeData);
      _timecodeQueue.SetMaximumDepth(300);
    }

    public bool SyncCardIsDetected
    {
      get
      {
        return _syncCardIsDetected;
      }
      private set
      {
        _syncCardIsDetected = value;
      }
    }

    public event EventHandler<RawMidiDataEventArgs> RawMidiDataArrived;
    public event EventHandler<GpiInputDataEventArgs> GpiInputDataArrived;
    public event EventHandler<TimecodeDataEventArgs> TimecodeDataArrived;
    /// <summary>
    /// Raised when server detects a Sync Card using SyncCardHost
    /// </summary>
    public event EventHandler SyncCardDetected;

    #region ISyncCard methods, callable from our Service

    public bool SendMidiMessage(MidiMessage midiMessage)
    {
      // The message is recorded before forwarding, so Show reports it even when the send returns
      // false; MIDI messages are not replayed by ResendValues.
      _lastMidiMessageSent = midiMessage;
      return _serviceManager.SendMidiMessage(_surfaceId, midiMessage);
    }

    public bool SendGpiOutputStates(GpioCollection gpiOuputStates)
    {
      // Stored even if the manager reports failure, so a later ResendValues still retries these
      // states.
      _lastGpiOutputStatesSent = gpiOuputStates;
      return _serviceManager.SendGpiOutputStates(_surfaceId, gpiOuputStates);
    }

    public bool SendFrameRate(eFrameRate requestedFrameRate)
    {
      _lastFrameRateSent = requestedFrameRate;
      return _serviceManager.SendFrameRate(_surfaceId, requestedFrameRate);
    }

    public bool SendTimecodeSource(TimecodeSourceNames timecodeSource)
    {
      // An unsupported source is rejected before it is stored or forwarded, so it can never become
      // _lastTimecodeSourceSent and be replayed later.
      if (!TimecodeSourceNamesHelper.ValidSourceToSet(timecodeSource, SyncCardConstants.SupportedSourceNames))
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
          $"SendTimecodeSource: Invalid source to set [{timecodeSource}]");
        return false;
      }
      _lastTimecodeSourceSent = timecodeSource;
      return _serviceManager.SendTimecodeSource(_surfaceId, timecodeSource);
    }

    #endregion

    /// <summary>
    /// This will pass the info we receive to our whole processor - in this case our Service will only pass it to subscribers
    /// </summary>
    /// <param name="rawMidiDataEventArgs"></param>
    public void RaiseRawMidiDataArrived(RawMidiDataEventArgs rawMidiDataEventArgs)
    {
      s_trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0, "RaiseRawMidiDataArrived: Got raw MIDI data: {0}", rawMidiDataEventArgs);
      _lastRawMidiDataReceived = rawMidiDataEventArgs;
      RawMidiDataArrived?.Invoke(this, rawMidiDataEventArgs);
    }

    /// <summary>
    /// This will pass the info we receive to our whole processor - in this case our Service will only pass it to subscribers
    /// </summary>
    /// <param name="gpiInputDataEventArgs"></param>
    public void RaiseGpiInputDataArrived(GpiInputDataEventArgs gpiInputDataEventArgs)
    {
      _lastGpiInputDataReceived = gpiInputDataEventArgs;
      GpiInputDataArrived?.Invoke(this, gpiInputDataEventArgs);
    }

    /// <summary>
    /// This will pass the info we receive to our whole processor - in this case our Service will only pass it to subscribers
    /// </summary>
    /// <param name="timecodeDataEventArgs"></param>
    public void RaiseTimecodeDataArrived(TimecodeDataEventArgs timecodeDataEventArgs)
    {
      _lastTimecodeDataReceived = timecodeDataEventArgs;
      // Timecode is only queued here rather than raised directly; subscribers receive it when the
      // queue calls DispatchTimecodeData.
      _timecodeQueue.Enqueue(timecodeDataEventArgs);
    }

    /// <summary>
    /// Raise event to notify clients
    /// </summary>
    public void RaiseSyncCardDetected()
    {
      // The flag is set before the event fires so handlers reading SyncCardIsDetected already see
      // true; nothing in this class sets it back to false.
      SyncCardIsDetected = true;
      SyncCardDetected?.Invoke(this, EventArgs.Empty);
    }

    private void DispatchTimecodeData(TimecodeDataEventArgs timecodeDataEventArgs)
    {
      TimecodeDataArrived?.Invoke(this, timecodeDataEventArgs);
    }

    #region Helper methods

    public void Show(string preamble)
    {
      Console.WriteLine($"{preamble}Surface ID: {_surfaceId}");
      // Each line prints the stored value or a placeholder when that kind of data has not been
      // sent or received yet.
      Console.WriteLine($"{preamble}Last MIDI data received: " + (_lastRawMidiDataReceived?.ToString() ?? "Nothing received"));
      Console.WriteLine($"{preamble}Last MIDI message sent: " + (_lastMidiMessageSent?.ToString() ?? "Nothing sent"));
      Console.WriteLine($"{preamble}Last GPI Input data received: " + (_lastGpiInputDataReceived?.ToString() ?? "Nothing received"));
      Console.WriteLine($"{preamble}Last GPI Outputs states sent: " + (_lastGpiOutputStatesSent?.ToString() ?? "Nothing sent"));
      Console.WriteLine($"{preamble}Last frame rate sent: " + (_lastFrameRateSent?.ToString() ?? "Nothing sent"));
      Console.WriteLine($"{preamble}Last timecode source sent: " + (_lastTimecodeSourceSent?.ToString() ?? "Nothing sent"));
      Console.WriteLine($"{preamble}Lase timecode data received: " + (_lastTimecodeDataReceived?.ToString() ?? "Nothing received"));
    }

    /// <summary>
    /// Resend every value that we have received from clients
    /// </summary>
    public void ResendValues()
    {
      // Returns at once without awaiting the task; any failure is handled inside the worker.
      Task.Run(ResendValuesWorker);
    }

    void ResendValuesWorker()
    {
      try
      {
        ThreadManager.AddAndSetDebugName("SyncCardSubscriberHandler.ResendValues");
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
          $"ResendValues: Begins on thread {Thread.CurrentThread.ManagedThreadId}");

        // Values are replayed in a fixed order: timecode source, then frame rate, then GPI
        // outputs. Replaying through the public Send methods stores the same value again and
        // repeats the source validation.
        if (_lastTimecodeSourceSent.HasValue)
        {
          if (!SendTimecodeSource(_lastTimecodeSourceSent.Value))
          {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
              "ResendValues: Failed to resend timecode source " + (_lastTimecodeSourceSent.HasValue ? _lastTimecodeSourceSent.ToString() : "No value!"));
          }
        }

        if (_lastFrameRateSent.HasValue)
        {
          if (!SendFrameRate(_lastFrameRateSent.Value))
          {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
              "ResendValues: Failed to resend frame rate " + (_lastFrameRateSent.HasValue ? _lastFrameRateSent.ToString() : "No value!"));
          }
        }

        // Null means no GPI output states have been sent yet, so there is nothing to replay.
        if (_lastGpiOutputStatesSent != null)
        {
          if (!SendGpiOutputStates(_lastGpiOutputStatesSent))
          {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
              "ResendValues: Failed to resend GPI Output states " + (_lastGpiOutputStatesSent?.ToString() ?? "No output states!"));
          }
        }

        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
          $"ResendValues: Ends on thread {Thread.CurrentThread.ManagedThreadId}.");
      }
      catch (Exception ex)
      {
        s_trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
          $"ResendValues: Failed with {ex}");
        // Depending on this process-wide setting, the exception is either rethrown or only logged.
        if (ProcessUtil.UnhandledExceptionsTerminateProcess)
        {
          throw;
        }
      }
      finally
      {
        // Runs on every exit path, including a rethrow, so the debug name set at the start never
        // outlives the work.
        ThreadManager.ClearDebugName();
      }
    }

    #endregion //helper methods

    /// <summary>
    /// Passed with every forwarded call so the manager can route it to this handler's surface.
    /// </summary>
    private readonly SurfaceId _surfaceId;
    private readonly SyncCardServiceManager _serviceManager;

    /// <summary>
    /// The received and sent values below start as null and are only read by Show, except the three
    /// that ResendValues replays.
    /// </summary>
    private RawMidiDataEventArgs _lastRawMidiDataReceived;
    private MidiMessage _lastMidiMessageSent;
    private GpiInputDataEventArgs _lastGpiInputDataReceived;

    private GpioCollection _lastGpiOutputStatesSent;
    /// <summary>
    /// Nullable so "never sent" can be told apart from a real rate; ResendValues checks HasValue,
    /// and Show prints "Nothing sent" while it is null.
    /// </summary>
    private eFrameRate? _lastFrameRateSent;
    private TimecodeSourceNames? _lastTimecodeSourceSent;
    private TimecodeDataEventArgs _lastTimecodeDataReceived;

    //Holder for the timecode received
    private readonly PcDataQueue<TimecodeDataEventArgs> _timecodeQueue;

    private bool _syncCardIsDetected;
  }
}
