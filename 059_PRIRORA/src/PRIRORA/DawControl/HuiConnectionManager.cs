/*
 * A background thread polls every LoopInterval to keep a HUI heartbeat with the DAW, comparing the
 * time since the last active sense (recorded by ReceivedActiveSense) against fixed thresholds to
 * toggle the link state and decide when to send active sense messages. The constructor picks the
 * heartbeat mode from the product family, and StartConnectionHandshaking must then be called once
 * to mark the link offline and start the thread, since a Thread cannot be started twice. The
 * worker does nothing until it has cached the MIDI handler and ShouldProcessHandshakeMessages is
 * true, and it exits once Disposed is set or the application begins shutting down.
 */
using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.DawControl
{
    /// <summary>
    /// Generates active sense messages for HUI subprotocol and tears down / rebuilds connection to DAW if
    /// no response received in a timely manner.
    /// </summary>
    class HuiConnectionManager : DawControlProtocolConnectionManager, IDisposable
    {
        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("HuiConnectionManager", SourceLevels.Error);
        /// <summary>
        /// Shared, fixed payload sent with every outgoing active sense message.
        /// </summary>
        private static readonly DawControlValue ActiveSenseValue = new IntDawControlValue(0);
        /// <summary>
        /// Initiate sends active sense on each loop pass while the link is up; Respond only echoes
        /// what the DAW sends, from ReceivedActiveSense.
        /// </summary>
        public enum HeartbeatMode { Initiate, Respond }

        /// <summary>
        /// Number of milliseconds without an active sense message from the DAW
        /// before the link is deemed dead.
        /// </summary>
        private const int ActiveSenseInterval = 8000;

        /// <summary>
        /// The milliseconds to wait after sending an active sense message to the DAW
        /// before we deem that the DAW didn't reply in time.
        /// </summary>
        private const int FirstReplyTimeout = 500;

        /// <summary>
        /// Number of milliseconds of the second wait after a timely reply from the DAW.
        /// </summary>
        private const int SecondReplyTimeout = 4000;

        /// <summary>
        /// Number of milliseconds thread sleeps between each loop
        /// </summary>
        private const int LoopInterval = 250;

        /// <summary>
        /// Environment.TickCount at the last received active sense, set only in
        /// ReceivedActiveSense; it starts at zero, so before any message arrives the elapsed time
        /// is the machine's whole uptime.
        /// </summary>
        private int lastActiveSenseTick;
        /// <summary>
        /// Mode the worker loop and ReceivedActiveSense actually act on; the null checks in the
        /// loop cover a mode not yet settled.
        /// </summary>
        private HeartbeatMode? lastMode;
        /// <summary>
        /// Mode chosen in the constructor; it is never reassigned afterwards.
        /// </summary>
        private HeartbeatMode? mode;
        private bool connectionState;
        private readonly Thread checkerTask;
        private MidiHandler midiHandler;
        private bool disposed;
        private bool shouldBeRunning = true;

        public HuiConnectionManager(IDawControlInterface hostInterface)
        {
            Controller = hostInterface;

            connectionState = false;

            // Broadcast and Live families drive the heartbeat themselves, while Control Room Core
            // families wait for the DAW to start it.
            if (Options.Options.IsBroadcastFamily || Options.Options.IsLiveFamily)
            {
                mode = HeartbeatMode.Initiate;
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                mode = HeartbeatMode.Respond;
            }
            else
            {
                // shouldn't get here
                PriroraAssert.Fail(
                    "HuiConnectionManager: Desired heartbeat mode must be specified for product family");
                // Falls back to Respond so the loop still has a mode after the failed assertion.
                mode = HeartbeatMode.Respond;
            }

            lastMode = mode;

            // Created as a background thread so it does not keep the process alive.
            checkerTask = new Thread(RunCheckerTask) { IsBackground = true };
            ThreadManager.Add(checkerTask);
        }

        public override void StartConnectionHandshaking()
        {
            // Starts offline, which lights the DAW offline indicator until a heartbeat is seen.
            SetConnectionState(false);
            checkerTask.Start();
        }

        public override bool ShouldProcessHandshakeMessages
        {
            get
            {
                return this.shouldBeRunning;
            }
            set
            {
                // Writes after disposal are ignored, so the value is frozen once Disposed is set.
                if (!this.Disposed)
                {
                    this.shouldBeRunning = value;
                }
            }
        }

        private string MidiPortText
        {
            get
            {
                // midiHandler is null until the worker thread has obtained it
                if (midiHandler == null)
                {
                    return "?";
                }

                return midiHandler.MidiPort.Index.ToString();
            }
        }

        public void RunCheckerTask()
        {
            try
            {
                ThreadManager.Add((string)null);

                // Dispose does not join this thread; the loop notices the flag only at the top of
                // a pass, which can be up to 4750 ms late when the reply waits below are running.
                while (!Disposed && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    if (GetMidiHandler() && shouldBeRunning)
                    {
                        if (connectionState)
                        {
                            Trace.TraceEvent(TraceEventType.Verbose, 0, "CheckerTask: Port {0} link currently active", this.MidiPortText);

                            // we're in normal mode -- check that DAW is still talking
                            if (TimeSinceLastActiveSense() > ActiveSenseInterval)
                            {
                                // More than 8000 ms of silence drops the link; for example, a last
                                // tick of 1,000 with a current tick of 9,500 gives 8,500 ms.
                                SetConnectionState(false);
                                if (!mode.HasValue)
                                {
                                    SetMode(null);
                                }
                            }
                            else
                            {
                                if (lastMode == HeartbeatMode.Initiate)
                                {
                                    // In Initiate mode a message goes out on every 250 ms pass
                                    // while the link is up, well inside the DAW's 8000 ms window.
                                    SendActiveSenseMessage();
                                }
                            }
                        }
                        else
                        {
                            Trace.TraceEvent(TraceEventType.Verbose, 0, "CheckerTask: Port {0} link currently dead", this.MidiPortText);

                            // we're in restricted mode -- check if we can transition to full mode
                            if (TimeSinceLastActiveSense() < ActiveSenseInterval)
                            {
                                // Any active sense within the last 8000 ms brings the link back
                                // up.
                                SetConnectionState(true);
                                if (!lastMode.HasValue)
                                {
                                    SetMode(HeartbeatMode.Respond);
                                    SendActiveSenseMessage();
                                }
                                else if (lastMode == HeartbeatMode.Initiate)
                                {
                                    SendActiveSenseMessage();
                                }
                            }
                            else
                            {
                                // Still silent: unless only responding, keep probing the DAW on
                                // each pass.
                                if (lastMode != HeartbeatMode.Respond)
                                {
                                    SendActiveSenseMessage();

                                    if (!lastMode.HasValue)
                                    {
                                        // Probe handshake for an unsettled mode: wait 500 ms and
                                        // check whether the DAW answered within that window.
                                        SleepFor(FirstReplyTimeout);
                                        if (TimeSinceLastActiveSense() < FirstReplyTimeout)
                                        {
                                            // received active sense while waiting
                                            SleepFor(SecondReplyTimeout);
                                            // After a timely first reply, the DAW must then stay
                                            // silent for the 4000 ms wait; only then is the link
                                            // declared up with this side initiating, since a DAW
                                            // that keeps sending on its own is not merely
                                            // answering probes.
                                            if (TimeSinceLastActiveSense() > SecondReplyTimeout)
                                            {
                                                SetConnectionState(true);
                                                SetMode(HeartbeatMode.Initiate);
                                            }
                                            else
                                            {
                                                Trace.TraceEvent(TraceEventType.Information, 0, "CheckerTask: Active sense message from DAW received after SecondReplyTimeout on port {0}",
                                                    this.MidiPortText);
                                            }
                                        }
                                        else
                                        {
                                            Trace.TraceEvent(TraceEventType.Information, 0,
                                                "CheckerTask: Active sense message from DAW port {0} took too long!", this.MidiPortText);
                                        }
                                    }
                                }
                            }
                        }
                    }

                    SleepFor(LoopInterval);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, string.Format("Unhandled exception in CheckerTask port {0}: {1}", this.MidiPortText, 0), ex);

                // When this flag is false the exception is only logged and the thread ends, so no
                // further heartbeats are sent or checked.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        private void SleepFor(int milliseconds)
        {
            Thread.Sleep(milliseconds);
        }

        private bool GetMidiHandler()
        {
            if (midiHandler != null)
            {
                return true;
            }

            // Other threads may call this through MidiPortText's callers, but the handler is
            // cached and the thread renamed only on the checker thread; elsewhere it returns false
            // until that thread has cached it.
            var midiHandlerCopy = Controller.DawProtocolHandler.MidiHandler;

            if (midiHandlerCopy != null && Thread.CurrentThread == checkerTask)
            {
                midiHandler = midiHandlerCopy;
                checkerTask.Name = string.Format("HUI Heartbeat task for port {0}", midiHandler.MidiPort.Index);
            }

            return midiHandler != null;
        }

        private void SetConnectionState(bool state)
        {
            Trace.TraceEvent(TraceEventType.Information, 0, string.Format("SetConnectionState called with {0}.", state));

            // The DawOffline value is inverted: LED off while connected, LED on while the link is
            // down.
            connectionState = state;

            // Change to offline text colour
            Controller.DawProtocolHandler.InvokeActionHandler(DawControlMessage.DawOffline, 0, this.connectionState ? LedDawControlValue.LedOff : LedDawControlValue.LedOn);
        }

        /// <summary>
        /// The parameter shadows the mode field; only lastMode is changed.
        /// </summary>
        private void SetMode(HeartbeatMode? mode)
        {
            Trace.TraceEvent(TraceEventType.Information, 0,
                "SetMode called with " + (mode.ToDescription() ?? "unknown") + ". Old = " + (lastMode.ToDescription() ?? "unknown"));

            lastMode = mode;
        }

        private int TimeSinceLastActiveSense()
        {
            var difference = GetTickCount() - lastActiveSenseTick;
            // A negative difference is treated as Int32.MaxValue, so the link counts as long-dead
            // rather than freshly active; for example, a current tick of 100 after a stored tick
            // of 5,000 gives -4,900, which is replaced by Int32.MaxValue.
            if (difference < 0)
            {
                // tick count has wrapped around
                difference = Int32.MaxValue;
            }

            return difference;
        }

        private void SendActiveSenseMessage()
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Sending active sense message on port " + MidiPortText + ".");
            Controller.DawProtocolHandler.SendMessageToDaw(0, DawControlMessage.ActiveSensing, ActiveSenseValue);
        }

        public override void ReceivedActiveSense()
        {
            Trace.TraceEvent(TraceEventType.Verbose, 0, "Received an active sense message on port " + MidiPortText + ".");
            // Only place the tick is refreshed; the worker thread reads it on its next pass.
            lastActiveSenseTick = GetTickCount();
            // In Respond mode each received message is echoed straight back, so the DAW sets the
            // pace.
            if (lastMode == HeartbeatMode.Respond)
            {
                SendActiveSenseMessage();
            }
        }

        private int GetTickCount()
        {
            return Environment.TickCount;
        }

        /// <summary>
        /// Track whether Dispose has been called.
        /// </summary>
        public bool Disposed
        {
            get
            {
                return disposed;
            }

            set
            {
                disposed = value;
            }
        }


        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Marks this instance as disposed when called with <paramref name="disposing"/> set to true.
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only sets the flag; the checker thread is not stopped here and leaves its loop on
            // its next check.
            if (disposing)
            {
                this.Disposed = true;
            }
        }
    }
}
