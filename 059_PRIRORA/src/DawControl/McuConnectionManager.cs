using System;
using System.Threading;
using System.Diagnostics;
using PRIRORA.DawControl;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace DawControl
{
    /// <summary>
    /// We send a connection query message occasionally until the DAW tells us it found and authenticated the LLE
    /// </summary>
    internal class McuConnectionManager : DawControlProtocolConnectionManager, IDisposable
    {
        #region Fields

        // MCU spec recommends 1-3 s between timer events. 1 second might be a bit aggressive. During very intense
        // processing on the DAW end it may respond very slowly.
        // Push beyond the spec limits to improve the chances of a quick handshake.
        private const int RetryIntervalMs = 1000; //In milliseconds. Note that each DAW claims to respond within 1 second until not and has had to be updated.
        private const int HandshakeReplyTimeoutMs = 300; //In milliseconds. Some DAW's take > 300 ms to respond. Had to be updated.
        private const byte InvalidCommandCode = 255;
        private const byte DeviceQueryMessageType = 0;
        private const byte ChallengeReplyMessageType = 2;

        private System.Threading.Timer handshakeTimer;
        private ProcessingState processingState = ProcessingState.Disabled;
        private byte[] challengeReply;
        private ulong lastMessageSentTime;
        private ulong lastReplyReceivedTime;
        private Boolean isConnected;
        private Boolean handshakingNotStarted;
        private Boolean disposed;
        private readonly Object stateLock = new Object();
        private byte lastMessageType = InvalidCommandCode;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("McuConnectionManager", SourceLevels.Information);

        #endregion

        #region Implementation
        public McuConnectionManager(IDawControlInterface  controller)
        {
            Controller = controller;
            handshakingNotStarted = true;
            // Both due time and period start at int.MaxValue, so no callback fires here. The timer
            // is armed only by UpdateTimer after StartConnectionHandshaking or a state change.
            handshakeTimer = new System.Threading.Timer(CheckForDawReplies, null, int.MaxValue, int.MaxValue);   // must not start now, or may run before constructor
        }

        public event EventHandler ProcessingStateChanged;

        /// <summary>
        /// reinits
        /// </summary>
        public override void StartConnectionHandshaking()
        {
            // Both this flag and an enabled processing state are required before UpdateTimer arms
            // the timer.
            handshakingNotStarted = false;
            UpdateTimer();
        }

        public override Boolean ShouldProcessHandshakeMessages
        {
            get { lock (stateLock) return processingState != ProcessingState.Disabled; }
            // After disposal the setter does nothing, so the timer isn't rearmed and no event is
            // raised.
            set { if (!Disposed) { SetProcessingState(value ? ProcessingState.Enabled : ProcessingState.Disabled); } }
        }

        public Boolean IsConnected
        {
            get { lock (stateLock) return isConnected; }
            private set { lock (stateLock) isConnected = value; }
        }

        /// <summary>
        /// Stores a valid handshake message from the DAW and wakes the timer to answer it.
        /// </summary>
        /// <param name="data"></param>
        public override void ReceivedSysExConnectionMessage(byte[] data)
        {
            lock (stateLock)
            {
                // The getter takes stateLock again. Monitor locks are reentrant, so this nested
                // lock doesn't deadlock.
                if (ShouldProcessHandshakeMessages)
                {
                    byte messageTypeByte = McuSysExMessage.GetMessageId(data);
                    if (McuSysExMessage.IsConnectionMessage(messageTypeByte))
                    {
                        lastMessageType = messageTypeByte;
                        challengeReply = McuSysExMessage.GetPayload(data);
                        lastReplyReceivedTime = EnvironmentEx.TickCount64;
                        // Rearms the timer with a zero due time, so the stored message is answered
                        // promptly on a timer thread rather than on this receiving thread.
                        UpdateTimer();
                    }
                    else { traceSource.TraceEvent(TraceEventType.Warning, 0, $"Bad sysEx message type {messageTypeByte} received."); }
                }
            }
        }

        /// <summary>
        /// Will be called periodically on the timer at 1 s intervals and also straight after a handshake message arrives.
        /// Sends a connection query to the DAW, or responds to its reply.
        /// </summary>
        /// <param name="state"></param>
        private void CheckForDawReplies(object state)
        {
            try
            {
                var mchMidiHandler = Controller.DawProtocolHandler.MidiHandler;
                // Callbacks can still arrive during disposal or shutdown, or before a MIDI handler
                // exists. In those cases they return without sending anything.
                if (Disposed || LifetimeManagement.ApplicationHasBegunShuttingDown || mchMidiHandler == null) { return; }
                // ReSharper disable once PossibleNullReferenceException
                var midiPortIndex = mchMidiHandler.MidiPort.Index;
                ThreadManager.AddAndSetDebugName($"MCU Connection Manager thread port {midiPortIndex}");
                lock (stateLock)
                {
                    if (McuSysExMessage.IsConnectionMessage(lastMessageType))
                    {
                        if (lastMessageType == DeviceQueryMessageType)
                        {
                            traceSource.TraceEvent(TraceEventType.Information, 0, "CheckForDawReplies got device query from DAW - sending connection challenge message.");
                            SendConnectionMessage(DawControlMessage.ConnectionQuery);
                        }
                        // Heartbeat active sense time has elapsed? Yes then respond.
                        if (!IsConnected
                            && lastMessageType == ChallengeReplyMessageType //sysEx CH based handshake?
                            && lastReplyReceivedTime - lastMessageSentTime < HandshakeReplyTimeoutMs //timely handshake reply?
                           )
                        {
                            if (IsChallengeReplyValid() )
                            {
                                IsConnected = true;
                                traceSource.TraceEvent(TraceEventType.Information, 0, "CheckForDawReplies got authenticated reply from DAW.");
                                SendConnectionMessage(DawControlMessage.QueryResponseOk);
                                // With IsConnected now true, UpdateTimer sets an infinite period,
                                // and queries stop until enabling resets the connection.
                                UpdateTimer();
                            }
                            else
                            {
                                traceSource.TraceEvent(TraceEventType.Warning, 0, "CheckForDawReplies got bad reply from DAW.");
                                SendConnectionMessage(DawControlMessage.QueryResponseError);
                            }
                        }
                        // Clearing the pending type makes each DAW message be acted on once, even
                        // though the timer keeps firing.
                        lastMessageType = InvalidCommandCode;
                    }
                    else if (!IsConnected)
                    {
                        traceSource.TraceEvent(TraceEventType.Verbose, 0, "CheckForDawReplies sending connection challenge message.");
                        SendConnectionMessage(DawControlMessage.ConnectionQuery);
                    }
                }
            }
            catch (Exception exception)
            {
                traceSource.TraceEvent(TraceEventType.Error, 0, "Unhandled exception in CheckForDawReplies: {0}", exception);
                // Unless the process is set to terminate, the exception is only logged and the
                // timer keeps firing.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
            }
            finally { ThreadManager.ClearDebugName(); }
        }

        /// <summary>
        /// Checks the DAW's reply to the connection challenge. Every reply is accepted.
        /// </summary>
        /// <returns></returns>
        private Boolean IsChallengeReplyValid()
        {
            return true;
        }

        private void SendConnectionMessage(DawControlMessage message)
        {
            // The time is stamped before sending, so a reply that arrives during the send is still
            // measured from this point.
            lastMessageSentTime = EnvironmentEx.TickCount64;
            Controller.DawProtocolHandler.SendMessageToDaw(0, message, null);
        }

        //
        // WaitingForDawReply 
        // Here only when daw connection indeterminate or lost. Timer id attempting to establish a connection.
        // On timer time out, If last connection message acknowledged then if connection established....
        // Else
        // ConnectionEstablished
        // DawReady MCU mode disabled. Data sent from DAE not sent on to the control surface.
        //          Data received from controller not sent to the DAW.
        //
        /// <summary>
        /// Here when MCU mode is enabled.
        /// MCU Mode means that daw port data is delivered to the control surface port and vice-versa.
        /// </summary>
        /// <param name="newState"></param>
        private void SetProcessingState(ProcessingState newState)
        {
            lock (stateLock)
            {
                if (processingState != newState)
                {
                    processingState = newState;
                    // Enabling always restarts the handshake from the disconnected state, so
                    // querying resumes.
                    if (processingState == ProcessingState.Enabled ) { IsConnected = false; }
                    UpdateTimer();
                    // The event is raised while stateLock is held, so handlers run under that
                    // lock.
                    OnProcessingStateChanged();
                }
            }
        }

        private void UpdateTimer()
        {
            int timerStartValue;
            int timerPeriodValue;
            if (handshakingNotStarted || processingState == ProcessingState.Disabled )
            {
                //Disable CM processing.
                timerStartValue = int.MaxValue;
                timerPeriodValue = int.MaxValue;
            }
            else
            {
                // We enter here if we are enabled for CM functionality.
                // See message loop above for handshake detail depending on message received.
                timerStartValue = IsConnected ? int.MaxValue : RetryIntervalMs;
                timerPeriodValue = 0; // Immediately on the first time then every RetryIntervalMs ms.
            }
            // Change takes the due time first and the period second. When enabled, the callback
            // fires at once and then every RetryIntervalMs while not connected; once connected the
            // period is int.MaxValue, so it fires only once more.
            handshakeTimer?.Change(timerPeriodValue, timerStartValue);
        }

        private void OnProcessingStateChanged()
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, $"Processing State changed to {processingState}");
            ProcessingStateChanged?.Invoke(this, EventArgs.Empty);
        }
        // IDisposable Support
        public Boolean Disposed { get => disposed; set => disposed = value; }

        #endregion

        #region IDisposable Support

        public void Dispose() { Dispose(true); }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                var myTimer = handshakeTimer;
                // The field is cleared before disposal, so a concurrent UpdateTimer sees null and
                // skips the timer.
                handshakeTimer = null;
                myTimer?.Dispose();
                Disposed = true;
            }
        }
        #endregion

        public enum ProcessingState { Disabled, Enabled }
    }
}
