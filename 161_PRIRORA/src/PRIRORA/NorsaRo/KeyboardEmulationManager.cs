namespace PRIRORA.NorsaRo
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using NetworkTypes;
    using Severity;
    using UtilsLib;

    /// <summary>
    /// Manager for the keyboard emulation
    /// </summary>
    public class KeyboardEmulationManager
    {
        /// <summary>
        /// Floor on the wait before every send, so even commands with no delay of their own are
        /// spaced at least this far apart on the device.
        /// </summary>
        private const int MIN_MS_BETWEEN_SENDS = 10;

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("KeyboardEmulationManager", SourceLevels.Warning);

        /// <summary>
        /// Used to queue up requests to send data to the device
        /// </summary>
        private readonly System.Collections.Generic.Queue<HidKeyCommandToSendToTileArgs> keySendRequestQueue = new System.Collections.Generic.Queue<HidKeyCommandToSendToTileArgs>();
        private readonly object keySendRequestQueueLock = new object();
        private AutoResetEvent keySendThreadDataAvailable = new AutoResetEvent(false);

        /// <summary>
        /// The manager that actually speaks to the device/s
        /// </summary>
        private readonly IManagesKeyboardEmulation deviceManager;

        /// <summary>
        /// Set only when construction finishes, so the constructor's assert catches a second
        /// instance, and the getter's assert catches use before the first.
        /// </summary>
        private static KeyboardEmulationManager theKeyboardEmulatior;

        /// <summary>
        /// Initializes a new instance of the <see cref="KeyboardEmulationManager"/> class
        /// </summary>
        /// <param name="deviceManager">The manager that actually communicates with the device/s</param>
        public KeyboardEmulationManager(IManagesKeyboardEmulation deviceManager)
        {
            PriroraAssert.Assert(theKeyboardEmulatior == null, "KeyboardEmulationManager: only a single instance may be created");
            this.deviceManager = deviceManager;

            traceSource.TraceEvent(TraceEventType.Verbose, 0, "Creating KeyboardEmulationManager");

            // One background worker drains the queue, so commands reach the device in the order
            // they were queued and never two at once.
            var keyThread = new Thread(this.ProcessKeySendToDeviceRequests) { IsBackground = true, Name = "KeyboardEmulationManager Key Sender" };
            keyThread.Start();
            ThreadManager.Add(keyThread);

            // The sender thread is already running when this is published; it only sends once
            // something is queued and signalled, so there is no race with callers.
            theKeyboardEmulatior = this;
        }

        /// <summary>
        /// Gets singleton
        /// </summary>
        public static KeyboardEmulationManager TheKeyboardEmulationManager
        {
            get
            {
                PriroraAssert.Assert(theKeyboardEmulatior != null, "KeyboardEmulationManager.TheKeyboardEmulationManager called before an instance has been created");
                return theKeyboardEmulatior;
            }
        }

        /// <summary>
        /// Queue the keySendRequestQueue state to be sent to the device
        /// </summary>
        /// <param name="keyCommandToSend">The key combo t osend</param>
        /// <param name="tileId">The ID of the tile that is requesting this</param>
        internal void QueueKeySendRequest(HidKeyCommand keyCommandToSend, int? tileId)
        {
            // Callers on any thread may enqueue; the lock keeps the enqueue from interleaving with
            // the worker's dequeue.
            lock (this.keySendRequestQueueLock)
            {
                var argsItem = new HidKeyCommandToSendToTileArgs()
                {
                    HidKeyCommand = keyCommandToSend,
                    TileId = tileId
                };

                this.keySendRequestQueue.Enqueue(argsItem);
            }

            // Signalled outside the lock. An AutoResetEvent collapses repeated Sets into one
            // wake-up, which is why the worker drains the whole queue per wake rather than one
            // item.
            this.keySendThreadDataAvailable.Set();
        }

        private void ProcessKeySendToDeviceRequests()
        {
            ThreadManager.Add();

            // Shutdown is checked only between wake-ups, so a thread blocked in WaitOne stays
            // there; being a background thread it does not hold the process open.
            while (!LifetimeManagement.ApplicationIsShuttingDown)
            {
                this.keySendThreadDataAvailable.WaitOne();
                bool dataHasBeenProcessed = false;
                // Drain every item present after one wake-up; a Set arriving mid-drain leaves the
                // event signalled, so the next WaitOne returns at once and finds an empty queue,
                // which is harmless.
                while (!dataHasBeenProcessed)
                {
                    HidKeyCommandToSendToTileArgs hidCommandToSend;
                    lock (this.keySendRequestQueueLock)
                    {
                        if (this.keySendRequestQueue.Count == 0)
                        {
                            dataHasBeenProcessed = true;
                            // Inside a while loop, continue jumps to the condition, now false, so
                            // this ends the drain.
                            continue;
                        }

                        hidCommandToSend = this.keySendRequestQueue.Dequeue();
                    }
                        
                    HidKeyCommand keyCommandToSend = hidCommandToSend.HidKeyCommand;
                    int? tileId = hidCommandToSend.TileId;

                    // make sure sleep time is at least MIN_MS_BETWEEN_SENDS that code will send
                    int sleepTime = Math.Max(keyCommandToSend?.MsDelayBefore ?? 0, MIN_MS_BETWEEN_SENDS);
                    // The wait comes before the send, so even the first command after an idle
                    // spell is delayed. Example: MsDelayBefore 3 gives 10 ms, 50 gives 50 ms, and
                    // a null command gives 10 ms.
                    Thread.Sleep(sleepTime);

                    this.SendKeyStateToDevice(keyCommandToSend, tileId);
                }
            }
        }

        private void SendKeyStateToDevice(HidKeyCommand keyCommand, int? tileId = null)
        {
            // A null command stands for "release everything" and is sent as the all-zero
            // ReleaseCombo.
            if (keyCommand == null)
            {
                this.deviceManager.SendKeyStateToDevice(PriroraDeviceKeyboardState.ReleaseCombo, tileId);
                return;
            }

            var keyboardStateToSend = new PriroraDeviceKeyboardState(keyCommand);
            traceSource.TraceEvent(TraceEventType.Verbose, 0, string.Format("Converted {0} to {1}", keyCommand, keyboardStateToSend));
            this.deviceManager.SendKeyStateToDevice(keyboardStateToSend, tileId);
        }

        /// <summary>
        /// Data holder for HidKeyCommand being sent to a tile
        /// </summary>
        private struct HidKeyCommandToSendToTileArgs
        {
            /// <summary>
            /// Gets or sets HidKeyCommand
            /// </summary>
            public HidKeyCommand HidKeyCommand { get; set; }

            /// <summary>
            /// Gets or sets the Id of the tile sending the HidKeyCommand
            /// </summary>
            public int? TileId { get; set; }
        }
    }
}
