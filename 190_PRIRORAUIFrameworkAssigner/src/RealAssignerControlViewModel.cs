/*
 * Connects a real-valued value view model to an assigner control. Prepare events set up the
 * value's law, travel range, units and delta or absolute mode. Display events store server values
 * only while output is valid, and user edits flow back through RequestSetInServer. Outgoing sets
 * are rate-limited: a request that comes within the coalescing interval of the last send replaces
 * one pending value, and a one-shot timer sends it when the interval ends; other requests are sent
 * at once. Every instance shares one static queue whose consumer calls Send on the control. A lock
 * guards the pending args and last-send timestamp, which a process disconnect clears.
 */
namespace PRIRORA.UIFramework.Assigner
{
    using System;
    using System.Diagnostics;
    using System.Threading;
    using AssignerLib;
    using NetworkTypes;
    using Severity;
    using TalbeVik.DisplayNames;
    using TalbeVik.Laws;
    using UtilsLib;

    public class RealAssignerControlViewModel : AssignerControlViewModel
    {
        /// <summary>
        /// Error-level events from the timer callback are written here.
        /// </summary>
        private static readonly SeverityTraceSource s_TraceSource = new("RealAssignerControlViewModel", SourceLevels.Warning);
        /// <summary>
        /// Shared by every instance: the consumer runs ServerSetInServer on its own thread at
        /// normal priority, so Send calls leave the caller's thread and go out in the order they
        /// were enqueued.
        /// </summary>
        private static readonly PcDataQueue<PendingSetInServerArgsData> p_pendingSetInServerArgs = new("RealAssignerControlViewModel.SetInServerQueue", s_TraceSource, ServerSetInServer, ThreadPriority.Normal);
        /// <summary>
        /// Math.Round rounds half to even by default, so 12.5 becomes 12 and the coalescing
        /// interval is 12 ms in Stopwatch ticks.
        /// </summary>
        private static readonly long p_pendingSetInServerArgsCoalescingIntervalTimestampTicks = StopwatchHelperFunctions.MillisecondsToTimestampTicks((int)Math.Round(12.5));
        /// <summary>
        /// Guards the pending args and the last-send timestamp, which the UI-facing calls, the
        /// timer thread and the disconnect handler all touch.
        /// </summary>
        private readonly object m_lockObject = new();
        /// <summary>
        /// Created with no due time, so it fires only after RequestSetInServer arms it with Change
        /// as a one-shot.
        /// </summary>
        private readonly Timer m_pendingSetInServerArgsTimer;
        private readonly RealValueViewModel m_value;
        /// <summary>
        /// Holds the value waiting to be sent during coalescing, not the last one sent; null means
        /// nothing is pending.
        /// </summary>
        private ValueEventArgs m_previousSetInServerArgs;
        /// <summary>
        /// Time of the last enqueue; null before any send or after a disconnect, which makes the
        /// next request go out immediately.
        /// </summary>
        private long? m_previousSetInServerArgsTimestamp;

        public RealAssignerControlViewModel()
        {
            this.m_value = BuildRealValueViewModel();
            this.m_pendingSetInServerArgsTimer = new Timer(this.ApplyPendingSetInServerArgsTimerCallback);
        }

        private bool m_inDeltaMode;

        public bool InDeltaMode
        {
            get => this.m_inDeltaMode;
            set
            {
                this.m_inDeltaMode = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// Queue consumer: runs on the queue's thread, and an item with a null control is dropped.
        /// </summary>
        private static void ServerSetInServer(PendingSetInServerArgsData pending)
        {
            pending.Ctrl?.Send(pending.Args);
        }

        private ILaw m_preferredLaw;

        protected ILaw PreferredLaw
        {
            get => this.m_preferredLaw;
            private set => this.m_preferredLaw = value;
        }

        protected override void HandleAssignerControlBuilt()
        {
            // Subscribed before the base handler runs, so a disconnect clears the coalescing
            // state.
            this.EventAssignerControl.ProcessDisconnectChanged += this.HandleProcessDisconnectChanged;
            base.HandleAssignerControlBuilt();
        }

        /// <summary>
        /// After clearing, the next request is sent at once, and a timer that is already armed
        /// finds nothing to send.
        /// </summary>
        private void HandleProcessDisconnectChanged(object sender, EventArgs e)
        {
            lock (this.m_lockObject)
            {
                this.m_previousSetInServerArgs = null;
                this.m_previousSetInServerArgsTimestamp = null;
            }
        }

        public RealValueViewModel Value => this.m_value;

        private RealPrepareEventArgs m_lastRealPrepareArgs;

        public RealPrepareEventArgs LastRealPrepareArgs
        {
            get => this.m_lastRealPrepareArgs;
            private set
            {
                // Reference equality, so receiving the same args instance again raises neither
                // LastRealPrepareArgsChanged nor PropertyChanged.
                if (ReferenceEquals(this.m_lastRealPrepareArgs, value))
                {
                    return;
                }
                this.m_lastRealPrepareArgs = value;
                OnLastRealPrepareArgsChanged();
                this.OnPropertyChanged();
            }
        }

        private DeltaPrepareEventArgs m_lastDeltaPrepareArgs;

        public DeltaPrepareEventArgs LastDeltaPrepareArgs
        {
            get => this.m_lastDeltaPrepareArgs;
            set => this.m_lastDeltaPrepareArgs = value;
        }

        public event EventHandler LastRealPrepareArgsChanged;

        protected virtual void OnLastRealPrepareArgsChanged()
        {
            this.LastRealPrepareArgsChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The callbacks let user edits and touch state from the value view model reach
        /// RequestSetInServer and the touch senders of this class.
        /// </summary>
        protected RealValueViewModel BuildRealValueViewModel(bool serverValueUnclamped = false)
        {
            RealValueViewModel value = new(serverValueUnclamped)
            {
                RequestSetValue = this.HandleRequestSetValue,
                SendTouchSense = this.HandleSendTouchSense,
            };
            return value;
        }

        public void SetPreferredLaw(ILaw law)
        {
            // The law is rebuilt at once from the last real prepare args; before any real prepare
            // it stays null.
            this.PreferredLaw = law;
            this.RefreshLaws();
        }

        protected static void ApplyRealPrepareData(RealValueViewModel value, RealPrepareEventArgs realPrep, ILaw preferredLaw)
        {
            // Builds the law from the prepare args and the preferred law, then copies range,
            // multiplier, units, rotation and vertical travel onto the value.
            RefreshValueLaw(value, realPrep, preferredLaw);

            value.SetMinimumAndMaximum(realPrep.TravelMin, realPrep.TravelMax);

            value.TravelMultiplier = realPrep.TravelMultiplier;

            value.DisplayUnits = realPrep.DisplayAs.GetDefaultUnits(realPrep.DisplayUnits);

            value.InfiniteRotationMode = realPrep.InfiniteRotation;

            value.TopDownVerticalTravel = realPrep.TopDownVerticalTravel;
        }

        protected override void HandlePrepare(PrepareEventArgs e)
        {
            // Reset runs first so nothing from an earlier prepare survives. A prepare that is
            // neither delta nor real leaves InDeltaMode as it was.
            this.Value.Reset();

            if (e is DeltaPrepareEventArgs deltaPrepareEventArgs)
            {
                this.LastDeltaPrepareArgs = deltaPrepareEventArgs;
                // The view model's flag and the value's flag are set together so the two modes
                // stay matched.
                this.InDeltaMode = this.Value.InDeltaMode = true;
            }

            if (e is RealPrepareEventArgs realPrepareEventArgs)
            {
                this.LastRealPrepareArgs = realPrepareEventArgs;

                ApplyRealPrepareData(this.Value, realPrepareEventArgs, this.PreferredLaw);

                this.InDeltaMode = this.Value.InDeltaMode = false;
            }

            // Input validity is applied for every prepare type.
            this.Value.LocalInputValidity = e.InputValid;
        }

        protected override void HandleDisplay(ValueEventArgs e)
        {
            // Server values are dropped while output isn't valid, and non-real args are ignored.
            if (this.OutputValid != OutputValidity.Valid)
            {
                return;
            }

            if (e is RealValueEventArgs realValueEventArgs)
            {
                this.Value.StoreLatestValueFromServer(realValueEventArgs.RealValue);
            }
        }

        /// <summary>
        /// The args are built by mode. Then the time since the last send decides whether to enqueue
        /// now or park the args as the pending value.
        /// </summary>
        public void RequestSetInServer(double functionValue, RealValueLinkingMode? linkingMode = null)
        {
            lock (this.m_lockObject)
            {
                ValueEventArgs setInServerArgs;
                if (this.InDeltaMode)
                {
                    // Rescale and convert to int
                    setInServerArgs = new DeltaValueEventArgs((((DeltaValueEventArgs)this.m_previousSetInServerArgs)?.DeltaValue ?? 0) + (int)(functionValue * (RealValueViewModel.ServerDiscreteResolution / 2d)));
                }
                else if (linkingMode != null)
                {
                    // A linking mode sends input-real args; without one, plain real args are sent.
                    setInServerArgs = new InputRealValueEventArgs(functionValue, linkingMode.Value);
                }
                else
                {
                    setInServerArgs = new RealValueEventArgs(functionValue);
                }

                long timestampTicks = Stopwatch.GetTimestamp();
                // A null timestamp makes this null, and comparing null with the interval is false,
                // so the first request after start or a disconnect takes the immediate branch.
                long? intervalSinceLastSetInServer = timestampTicks - this.m_previousSetInServerArgsTimestamp;
                if (intervalSinceLastSetInServer < p_pendingSetInServerArgsCoalescingIntervalTimestampTicks)
                {
                    // Only the first pending value arms the timer. Later ones just replace it, and
                    // in delta mode they already carry the earlier deltas, so at most one timer
                    // send happens per interval.
                    bool firstPendingValue = this.m_previousSetInServerArgs is null;
                    this.m_previousSetInServerArgs = setInServerArgs;
                    if (firstPendingValue)
                    {
                        // Due time is the rest of the interval rounded up: with a 12 ms interval
                        // and a last send 5 ms ago, the timer fires in 7 ms.
                        float remainingTimeMillisecondsForCoalescingInterval = StopwatchHelperFunctions.TimestampTicksToMilliseconds(p_pendingSetInServerArgsCoalescingIntervalTimestampTicks - intervalSinceLastSetInServer.Value);
                        this.m_pendingSetInServerArgsTimer.Change((int)Math.Ceiling(remainingTimeMillisecondsForCoalescingInterval), Timeout.Infinite);
                    }
                }
                else
                {
                    // Clearing the pending value here means a timer that fires later sends
                    // nothing, since this send already carries the newest value.
                    this.m_previousSetInServerArgsTimestamp = timestampTicks;
                    p_pendingSetInServerArgs.Enqueue(new PendingSetInServerArgsData { Ctrl = this.EventAssignerControl, Args = setInServerArgs, });
                    this.m_previousSetInServerArgs = null;
                }
            }
        }

        /// <summary>
        /// Sends the pending value on a timer thread and restamps the time, so requests in the next
        /// interval coalesce again. Exceptions are logged, and rethrown only when unhandled
        /// exceptions end the process.
        /// </summary>
        private void ApplyPendingSetInServerArgsTimerCallback(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RealAssignerControlVM.ApplyPendingSetInServerArgsTimerCallback");
                lock (this.m_lockObject)
                {
                    if (this.m_previousSetInServerArgs is not null)
                    {
                        this.m_previousSetInServerArgsTimestamp = Stopwatch.GetTimestamp();
                        p_pendingSetInServerArgs.Enqueue(new PendingSetInServerArgsData { Ctrl = this.EventAssignerControl, Args = this.m_previousSetInServerArgs, });
                        this.m_previousSetInServerArgs = null;
                    }
                }
            }
            catch (Exception ex)
            {
                s_TraceSource.TraceEvent(TraceEventType.Error, 0, string.Format("{0}", ex));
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

        private void HandleSendTouchSense(bool touched)
        {
            if (touched)
            {
                this.SendTouchOn();
            }
            else
            {
                this.SendTouchOff();
            }
        }

        /// <summary>
        /// Any pending set is flushed before the touch args under the same lock, so the queue
        /// delivers the latest value before the touch change.
        /// </summary>
        protected override void SendTouchArgs(TouchValueEventArgs touchArgs)
        {
            lock (this.m_lockObject)
            {
                if (this.m_previousSetInServerArgs is not null)
                {
                    this.m_previousSetInServerArgsTimestamp = Stopwatch.GetTimestamp();
                    p_pendingSetInServerArgs.Enqueue(new PendingSetInServerArgsData { Ctrl = this.EventAssignerControl, Args = this.m_previousSetInServerArgs, });
                    this.m_previousSetInServerArgs = null;
                }

                p_pendingSetInServerArgs.Enqueue(new PendingSetInServerArgsData { Ctrl = this.EventAssignerControl, Args = touchArgs, });
            }
        }

        protected virtual void RefreshLaws()
        {
            RefreshValueLaw(this.Value, this.LastRealPrepareArgs, this.PreferredLaw);
        }

        protected static void RefreshValueLaw(RealValueViewModel value, RealPrepareEventArgs realPrepareArgs, ILaw preferredLaw)
        {
            // The law is null until real prepare args exist; otherwise it is built from them with
            // fixed numeric settings and the preferred law.
            value.Law = realPrepareArgs != null ? LawBuilder.MakeMeALaw(realPrepareArgs, 10.0, 0.0, 0.25, false, preferredLaw) : null;
        }

        private void HandleRequestSetValue(double value)
        {
            this.RequestSetInServer(value);
        }

        /// <summary>
        /// Queue item; the control is captured at enqueue time and paired with its args.
        /// </summary>
        private struct PendingSetInServerArgsData
        {
            public AssignerControl Ctrl { get; set; }
            public ValueEventArgs Args { get; set; }
        }
    }
}
