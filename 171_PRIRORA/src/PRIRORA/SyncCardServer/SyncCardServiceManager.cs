using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.ServiceModel.Channels;

using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.NetworkTypes.TimecodeLib;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using PRIRORA.SyncCardInterface;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;

namespace PRIRORA.SyncCardServer
{
  public class SyncCardServiceManager : Singleton<SyncCardServiceManager>
  {
    #region Singleton support
    /// <summary>
    /// Commands are registered once, when the singleton is first built.
    /// </summary>
    public SyncCardServiceManager()
    {
      RegisterCommands();
    }
    #endregion


    #region Data
    // Operation contexts of the subscribers, used to reach their callback channels.
    private readonly OperationContextManagerWithKeepAlive<SurfaceId, ISyncCardServiceCallback> operationContexts =
      new OperationContextManagerWithKeepAlive<SurfaceId, ISyncCardServiceCallback>();            // No timeout

    // Subscriber handlers, keyed by surface.
    private readonly Dictionary<SurfaceId, SyncCardSubscriberHandler> handlers = new Dictionary<SurfaceId, SyncCardSubscriberHandler>();
    #endregion

    #region we like traces
    // A trace for SyncCardServiceManager.
    private static readonly SeverityTraceSource trace = new SeverityTraceSource("SyncCardServiceManager");
    #endregion


    // Add a handler for the given surface.
    public ISyncCard AddSyncCardHandler(SurfaceId surfaceId)
    {
      // The handler is built before taking the lock so the lock only covers the dictionary write.
      SyncCardSubscriberHandler handler = new SyncCardSubscriberHandler(surfaceId, this);
      lock (this.handlers)
      {
        // Dictionary.Add throws ArgumentException if the surface already has a handler, so each
        // surface may be added only once.
        this.handlers.Add(surfaceId, handler);
      }
      return handler;
    }

    private SyncCardSubscriberHandler GetHandler(SurfaceId surfaceId)
    {
      lock (this.handlers)
      {
        // Returns null for a surface with no handler, and the Sync Card callbacks rely on that
        // null to drop input from surfaces that are not expected.
        if (this.handlers.TryGetValue(surfaceId, out var handler))
        {
          return handler;
        }
      }
      return null;
    }


    public void StartSyncCardService()
    {
      new PerSessionManagedService(typeof(SyncCardService), typeof(ISyncCardService), new Binding[] { DefaultBindings.MakeSyncCardNetPipeBinding() }).OpenService();
    }


    internal void Subscribe(SurfaceId surfaceId)
    {
      trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, $"Subscribe for {surfaceId}");

      // The context is stored before the handler lookup, so even an unexpected surface keeps a
      // callback channel that the Send methods can reach.
      this.operationContexts.StoreCurrentOperationContext(surfaceId);

      lock (this.handlers)
      {
        if (this.handlers.TryGetValue(surfaceId, out var handler))
        {
          // A new or returning subscriber is sent the current values right away, while the handler
          // lock is held, so adding a handler cannot race with the resend.
          handler.ResendValues();
        }
        else
        {
          trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, $"Subscribe: Received a subscription from a surface we're not expecting: {surfaceId}");
        }
      }
    }


    #region Commands
    private void RegisterCommands()
    {
      CmdLevel cmdLevel = new CmdLevel("SyncCardServiceManager", "Manages the Sync Card Service and its subscribers.");
      cmdLevel.AddCmd(new Cmd("Version", "Show the version of every subscriber's callback", ShowVersions));
      cmdLevel.AddCmd(new Cmd("Contexts", "Show subscriber's contexts", ShowContexts));
      cmdLevel.AddCmd(new Cmd("Subscribers", "Show info on subscribers", ShowSubscribers));

      Singleton<Interp>.Instance.AddCmd(cmdLevel);
    }


    private void ShowVersions()
    {
      Console.WriteLine("Callback versions:");
      foreach (KeyValuePair<SurfaceId, OperationContext> pair in this.operationContexts.GetOperationContexts())
      {
        // Each entry makes a remote call; a dead channel throws here and aborts the listing of the
        // remaining subscribers.
        Console.WriteLine($"  Key [{pair.Key}] callback version {pair.Value.GetCallbackChannel<ISyncCardServiceCallback>().SyncCardServiceCallbackVersion()}");
      }
    }


    private void ShowContexts()
    {
      Console.WriteLine("Operation contexts:");
      this.operationContexts.Show("    ");
    }


    private void ShowSubscribers()
    {
      Console.WriteLine("Subscribers:");
      lock (this.handlers)
      {
        foreach (KeyValuePair<SurfaceId, SyncCardSubscriberHandler> pair in this.handlers)
        {
          Console.WriteLine($"  Subscriber {pair.Key}");
          // Printing happens under the handlers lock, so subscriptions and lookups wait until the
          // listing ends.
          pair.Value.Show("    ");
        }
      }
    }
    #endregion


    #region Callbacks
    /// <summary>
    /// Send a midi message to a specific subscriber
    /// </summary>
    /// <param name="surfaceId">Target subscriber</param>
    /// <param name="midiMessage">Message to send</param>
    /// <returns>True if handed off to subscriber, false if not</returns>
    public bool SendMidiMessage(SurfaceId surfaceId, MidiMessage midiMessage)
    {
      try
      {
        // The result is null when the surface has never subscribed, and then nothing is sent.
        ISyncCardServiceCallback callback = this.operationContexts.GetCallbackChannel(surfaceId);
        if (callback != null)
        {
          // Returns whatever the subscriber reports; a channel fault is logged and turned into
          // false rather than thrown to the caller.
          return callback.SendMidiMessage(midiMessage);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("SendMidiMessage: Failed sending MIDI message to subscriber {0} because: {1}", surfaceId, ex));
      }
      return false;
    }


    /// <summary>
    /// Send the state of the GPI outputs to a specific subscriber.
    /// </summary>
    /// <param name="surfaceId">Target subscriber</param>
    /// <param name="gpiOuptutStates">Current output states</param>
    /// <returns>True if handed off to subscriber, false if not</returns>
    public bool SendGpiOutputStates(SurfaceId surfaceId, GpioCollection gpiOuptutStates)
    {
      try
      {
        // Same pattern as SendMidiMessage: false means either no subscriber or a failed call.
        ISyncCardServiceCallback callback = this.operationContexts.GetCallbackChannel(surfaceId);
        if (callback != null)
        {
          return callback.SendGpiOutputStates(gpiOuptutStates);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("SendGpiOutputStates: Failed sending GPI output states to subscriber {0} because: {1}", surfaceId, ex));
      }
      return false;
    }


    /// <summary>
    /// Send the current frame rate to a specific subscriber
    /// </summary>
    /// <param name="surfaceId">Target subscriber</param>
    /// <param name="requestedFrameRate">Current frame rate</param>
    /// <returns>True if handed off to subscriber, false if not</returns>
    public bool SendFrameRate(SurfaceId surfaceId, eFrameRate requestedFrameRate)
    {
      try
      {
        // No subscriber yet means false; the value reaches it later through ResendValues when it
        // subscribes.
        ISyncCardServiceCallback callback = this.operationContexts.GetCallbackChannel(surfaceId);
        if (callback != null)
        {
          return callback.SendFrameRate(requestedFrameRate);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("SendFrameRate: Failed sending frame rate to subscriber {0} because: {1}", surfaceId, ex));
      }
      return false;
    }


    /// <summary>
    /// Send the timecode source to a specific subscriber
    /// </summary>
    /// <param name="surfaceId">Target subscriber</param>
    /// <param name="timecodeSource">Current input source</param>
    /// <returns>True if handed off to subscriber, false if not</returns>
    public bool SendTimecodeSource(SurfaceId surfaceId, TimecodeSourceNames timecodeSource)
    {
      try
      {
        // A failure is traced per surface and reported as false, so one broken subscriber does not
        // affect the others.
        ISyncCardServiceCallback callback = this.operationContexts.GetCallbackChannel(surfaceId);
        if (callback != null)
        {
          return callback.SendTimecodeSource(timecodeSource);
        }
      }
      catch (Exception ex)
      {
        trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, String.Format("SendTimecodeSource: Failed sending timecode source to subscriber {0} because: {1}", surfaceId, ex));
      }
      return false;
    }
    #endregion

    #region Sync Card Callbacks
    /// <summary>
    /// Raw MIDI data was received from the GUI.
    /// </summary>
    /// <param name="surfaceId">Source subscriber</param>
    /// <param name="rawMidiDataEventArgs">Received MIDI data</param>
    public void RawMidiDataArrived(SurfaceId surfaceId, RawMidiDataEventArgs rawMidiDataEventArgs)
    {
      // Input from a surface with no registered handler is dropped without a trace.
      this.GetHandler(surfaceId)?.RaiseRawMidiDataArrived(rawMidiDataEventArgs);
    }


    /// <summary>
    /// GPI input has been received from the GUI.
    /// </summary>
    /// <param name="surfaceId">Source subscriber</param>
    /// <param name="gpiInputDataEventArgs">Received GPI input</param>
    public void GpiInputDataArrived(SurfaceId surfaceId, GpiInputDataEventArgs gpiInputDataEventArgs)
    {
      this.GetHandler(surfaceId)?.RaiseGpiInputDataArrived(gpiInputDataEventArgs);
    }


    /// <summary>
    /// Timecode data has arrived on the network.
    /// </summary>
    /// <param name="surfaceId">Source subscriber</param>
    /// <param name="timecodeDataEventArgs">Received timecode data</param>
    public void TimecodeDataArrived(SurfaceId surfaceId, TimecodeDataEventArgs timecodeDataEventArgs)
    {
      // Called on the service thread, so the handler's timecode event runs synchronously with the
      // surface's call.
      this.GetHandler(surfaceId)?.RaiseTimecodeDataArrived(timecodeDataEventArgs);
    }


    /// <summary>
    /// A Sync Card has been detected on the network.
    /// </summary>
    /// <param name="surfaceId">Target subscriber</param>
    public void SyncCardDetected(SurfaceId surfaceId)
    {
      this.GetHandler(surfaceId)?.RaiseSyncCardDetected();
    }
    #endregion
  }
}
