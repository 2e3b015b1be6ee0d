using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using PRIRORA.DawControl;
using PRIRORA.MidiUtilsLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DawControl
{
    /// <summary>
    /// Handles connection to HUI.
    /// </summary>
    internal class ConfigTokenPaneEditor : DawControlProtocolConnectionManager, IDisposable
    {
        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="controller">Pointer to DAW surface.</param>
        public ConfigTokenPaneEditor(IDawControlInterface controller)
        {
            Controller = controller;
            m_linkAlive = false;
            // Broadcast and live families make the surface send active sense messages, while
            // control-room-core replies to the DAW. Any other family asserts and falls back to
            // replying.
            if (Options.Options.IsBroadcastFamily || Options.Options.IsLiveFamily)
            {
                m_initialMode = MenuItemPaneEditor.valuesDisposed;
            }
            else if (Options.Options.IsControlRoomCoreFamily)
            {
                m_initialMode = MenuItemPaneEditor.currentPath;
            }
            else
            {
                PriroraAssert.Fail("HuiConnectionManager: Desired heartbeat mode must be specified for product family");
                m_initialMode = MenuItemPaneEditor.currentPath;
            }
            // The mode starts at the family's choice, so the loop works in that role from its
            // first pass.
            m_mode = m_initialMode;
            // The loop runs on a background thread, so it does not keep the process alive at exit.
            m_checkerTask = new Thread(EditStore)
            {
                IsBackground = true
            };
            ThreadManager.Add(m_checkerTask);
        }
        #endregion 
        #region Trace
        private static readonly SeverityTraceSource s_traceSource = new SeverityTraceSource("HuiConnectionManager", SourceLevels.Error);
        #endregion 
        #region Variables
        /// <summary>
        /// Milliseconds the thread sleeps between checks of the link.
        /// </summary>
        private const int SleepDurationOnNoActiveSenseReceived = 250;
        /// <summary>
        /// If we don't receive an active sense this many milliseconds after the last active sense, go offline.
        /// </summary>
        private const int DurationWithoutActiveSenseBeforeOffline = 8000;
        /// <summary>
        /// Milliseconds to wait for the DAW to reply to an active sense message.
        /// </summary>
        private const int FirstReplyTimeout = 500;
        /// <summary>
        /// Milliseconds to wait after a reply to see whether the DAW sends active sense messages of its own.
        /// </summary>
        private const int SecondReplyTimeout = 4000;
        /// <summary>
        /// Payload of the active sense message sent to the DAW (message data is zero).
        /// </summary>
        private static readonly DawControlValue s_connectionChallengeMetaData = new IntDawControlValue(0);
        /// <summary>
        /// Background heartbeat task.
        /// </summary>
        private readonly Thread m_checkerTask;
        /// <summary>
        /// Heartbeat mode of the link.
        /// </summary>
        public enum MenuItemPaneEditor
        {
            /// <summary>
            /// The surface sends active sense messages to the DAW.
            /// </summary>
            valuesDisposed,
            /// <summary>
            /// The surface answers active sense messages from the DAW.
            /// </summary>
            currentPath
        }
        /// <summary>
        /// Current heartbeat mode, null while not yet determined.
        /// </summary>
        private MenuItemPaneEditor? m_mode;
        /// <summary>
        /// Heartbeat mode chosen for the product family.
        /// </summary>
        private MenuItemPaneEditor? m_initialMode;
        /// <summary>
        /// Is the link alive?
        /// </summary>
        private bool m_linkAlive;
        /// <summary>
        /// Tick count at which the last active sense message was received.
        /// </summary>
        private int m_lastActiveSenseTime;
        /// <summary>
        /// DAW connection.
        /// </summary>
        private MidiHandler m_midiHandler;
        /// <summary>
        /// No longer processing messages from the DAW.
        /// </summary>
        private bool m_disposed;
        /// <summary>
        /// Whether handshake messages are processed.
        /// </summary>
        private bool m_shouldProcessHandshakeMessages = true;
        #endregion
        #region Interfaces & Properties
        /// <summary>
        /// Starts the heartbeat monitor.
        /// </summary>
        public override void StartConnectionHandshaking()
        {
            // Showing the offline indication first makes the link count as dead until an active
            // sense message arrives.
            SetConnectionState(false); // there is no link
            // Thread.Start throws if called a second time, so this must be called only once per
            // instance.
            m_checkerTask.Start(); 
        }
        /// <summary>
        /// if NOT disposed, allow heartbeats to flow through 
        /// </summary>
        public override bool ShouldProcessHandshakeMessages
        {
            get => m_shouldProcessHandshakeMessages; 
            set {
                // Once Disposed is set, writes are ignored and the last value stays.
                if (!Disposed) m_shouldProcessHandshakeMessages = value;}
        }
        /// <summary>
        /// Returns the MIDI port index if known else the string "?".
        /// </summary>
        private string PortName => ((m_midiHandler == null) ? "?" : m_midiHandler.MidiPort.Index.ToString(CultureInfo.CurrentCulture));
        #endregion
        #region Methods
        /// <summary>
        /// Background loop that checks the link to the DAW.
        /// </summary>
        public void EditStore()
        {
            // We are in a background thread.
            // We wait until the HUI device has been created and our handlers are in place.
            // Every now and then we send an active sense message.
            // If our handler receives it back, we know that the connection is on.

            try
            {
                ThreadManager.Add((string)null);
                // Dispose is noticed only here. A pass can last 500 + 4000 + 250 ms when the reply
                // probe runs, so the thread may outlive Dispose by that much.
                while (!Disposed && !LifetimeManagement.ApplicationHasBegunShuttingDown)
                {
                    // Until the DAW handler exists, each pass only sleeps 250 ms.
                    if (TryGetMidiHandler()) // if there is a port available
                    {
                        if (m_shouldProcessHandshakeMessages) // if is wanted
                        {
                            if (m_linkAlive) // if the link is alive
                            {
                                if (s_traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                                    s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "CheckerTask: Port {0} link currently active", PortName);
                                // More than 8000 ms without an active sense message marks the link
                                // dead, and the next pass takes the dead branch.
                                if (MillisecondsSinceLastActiveSense() > DurationWithoutActiveSenseBeforeOffline) { // too long since the last heartbeat
                                    SetConnectionState(false); // there is no link
                                    if (m_initialMode == null) // mode was not fixed for the product family
                                        SetMode(null);
                                } else {
                                    // In the answering mode nothing is sent here. Replies go out
                                    // from ReceivedActiveSense as each DAW message arrives.
                                    if (m_mode == MenuItemPaneEditor.valuesDisposed)
                                        SendActiveSense();
                                }
                            } else { // link is currently believed to be dead
                                if (s_traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                                    s_traceSource.TraceEvent(TraceEventType.Verbose, 0, "CheckerTask: Port {0} link currently dead", PortName);
                                // Any active sense message within the last 8000 ms revives the
                                // link. No round trip of the surface's own message is needed.
                                if (MillisecondsSinceLastActiveSense() < DurationWithoutActiveSenseBeforeOffline)
                                {               // link has recovered
                                    SetConnectionState(true);// there is an active sense message
                                    if (m_mode == null) // mode not yet determined
                                    {
                                        SetMode(MenuItemPaneEditor.currentPath);
                                        SendActiveSense();
                                    } else if (m_mode == MenuItemPaneEditor.valuesDisposed){
                                        SendActiveSense();
                                    }
                                } else 
                                    if (m_mode != MenuItemPaneEditor.currentPath) 
                                    { // link just detected dead
                                    SendActiveSense();
                                    if (m_mode == null)
                                    {
                                        // The first wait checks that a reply came within 500 ms of
                                        // the probe, and the second that the DAW then stays silent
                                        // for 4000 ms. Only a DAW that answers but never sends on
                                        // its own puts the surface in the sending role.
                                        Pause(FirstReplyTimeout);
                                        if (MillisecondsSinceLastActiveSense() < FirstReplyTimeout) {
                                            // The DAW replied; wait to see whether it also sends active sense messages of its own
                                            Pause(SecondReplyTimeout);
                                            if (MillisecondsSinceLastActiveSense() > SecondReplyTimeout) {
                                                SetConnectionState(true);// link is alive
                                                SetMode(MenuItemPaneEditor.valuesDisposed);
                                            } else {
                                                s_traceSource.TraceEvent(TraceEventType.Information, 0, "CheckerTask: Active sense message from DAW received after SecondReplyTimeout on port {0}", PortName);
                                            }
                                        } else {
                                            s_traceSource.TraceEvent(TraceEventType.Information, 0, "CheckerTask: Active sense message from DAW port {0} took too long!", PortName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // Each pass ends with this sleep, so checks happen at most every 250 ms plus
                    // the pass's own time.
                    Pause(SleepDurationOnNoActiveSenseReceived);
                }
            }
            catch (Exception ex)
            {
                // Any exception ends the loop, so heartbeat checks stop for this instance. It is
                // rethrown only when ProcessUtil says unhandled exceptions end the process.
                s_traceSource.TraceEvent(TraceEventType.Error, 0, string.Format("Unhandled exception in CheckerTask port {0}: {1}", PortName, ex));
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }
        private void Pause(int milliseconds) {
            Thread.Sleep(milliseconds);
        }

        /// <summary>
        /// Caches the MIDI handler of the DAW connection once it exists.
        /// </summary>
        /// <returns>Whether a MIDI handler is available.</returns>
        private bool TryGetMidiHandler()
        {
            if (m_midiHandler != null)
                return true;

            MidiHandler device = Controller.DawProtocolHandler.MidiHandler;

            // Only the heartbeat thread caches the handler and names itself. The early return
            // above means the name is set at most once.
            if (device != null && Thread.CurrentThread == m_checkerTask)
            {
                m_midiHandler = device;
                m_checkerTask.Name = string.Format("HUI Heartbeat task for port {0}", m_midiHandler.MidiPort.Index);
            }

            return m_midiHandler != null;
        }

        /// <summary>
        /// Sets whether the link is alive and updates the DAW offline indication.
        /// </summary>
        /// <param name="linkAlive"></param>
        private void SetConnectionState(bool linkAlive)
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, string.Format("SetConnectionState called with {0}.", linkAlive));
            m_linkAlive = linkAlive;
            // The indication is inverted: the offline LED is lit while the link is dead and off
            // while it is alive.
            Controller.DawProtocolHandler.InvokeActionHandler(DawControlMessage.DawOffline, 0, m_linkAlive ? LedDawControlValue.LedOff : LedDawControlValue.LedOn);
        }

        /// <summary>
        /// Sets the heartbeat mode.
        /// </summary>
        /// <param name="mode"></param>
        private void SetMode(MenuItemPaneEditor? mode)
        {
            s_traceSource.TraceEvent(TraceEventType.Information, 0, "SetMode called with " + (mode.ToDescription() ?? "unknown") + ". Old = " + (m_mode.ToDescription() ?? "unknown"));
            m_mode = mode;
        }

        /// <summary>
        /// Milliseconds since the last active sense message was received.
        /// </summary>
        /// <returns></returns>
        private int MillisecondsSinceLastActiveSense()
        {
            int elapsed = GetTickCount() - m_lastActiveSenseTime;
            // Environment.TickCount wraps from int.MaxValue to int.MinValue, and plain subtraction
            // still gives the right gap across the wrap. A negative result means the stored time
            // is ahead of now, e.g. now -100 and stored 0, and it is read as very long ago.
            if (elapsed < 0)
                elapsed = int.MaxValue;
            return elapsed;
        }

        /// <summary>
        /// Sends an active sense message to the DAW.
        /// </summary>
        private void SendActiveSense()
        {
            if (s_traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, @"Sending active sense message on port " + PortName + ".");
            Controller.DawProtocolHandler.SendMessageToDaw(0, DawControlMessage.ActiveSensing, s_connectionChallengeMetaData);
        }

        /// <summary>
        /// get an active sense message from the DAW
        /// </summary>
        public override void ReceivedActiveSense()
        {
            if (s_traceSource.Switch.ShouldTrace(TraceEventType.Verbose))
                s_traceSource.TraceEvent(TraceEventType.Verbose, 0, @"Received an active sense message on port " + PortName + ".");
            // This time is the only input to the dead or alive decisions in the loop.
            m_lastActiveSenseTime = GetTickCount();
            // In the answering mode each received message is echoed at once.
            if (m_mode == MenuItemPaneEditor.currentPath) // answer the DAW's heartbeat
                SendActiveSense();
        }

        /// <summary>
        /// Millisecond timer.
        /// </summary>
        /// <returns></returns>
        private int GetTickCount()
        {
            return Environment.TickCount;
        }

        #endregion
        public bool Disposed
        {
            get => m_disposed;
            set => m_disposed = value;
        }

        public void Dispose()
        {
            DetachMethod(true);
        }

        protected virtual void DetachMethod(bool disposing)
        {
            // Only the flag is set. The heartbeat thread is not joined and stops at its next loop
            // check.
            if (disposing)
                Disposed = true;
        }
    }
   }
