using System;
using System.Diagnostics;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.TalbeVik;
using PRIRORA.TalbeVik.OutputActionLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement
{
    #region EventSourceHost Class Methods

    /// <summary>
    ///  Base class for the EventSourceHosts
    ///  A concrete event source host will override what is necessary to
    ///  implement it's particular type of event.
    /// </summary>
    public abstract class EventSourceHost : EventModuleHost
    {
        #region Protected Class Data

        /// <summary>
        /// Data on which the class operates.
        /// </summary>
        [Serializable]
        [ProtoBuf.ProtoContract]
        [ProtoBuf.ProtoInclude(100, typeof(global::EventManagement.CueOutputActionEventSourceHost.CueOutputActionEventSourceHostMemento))]
        [ProtoBuf.ProtoInclude(101, typeof(global::EventManagement.FunctionEventSourceHost.FunctionEventSourceHostMemento))]
        [ProtoBuf.ProtoInclude(102, typeof(global::EventManagement.GroupConverterPluginEventArgs.GpiInputEventMemento))]
        [ProtoBuf.ProtoInclude(103, typeof(global::EventManagement.RegistryInvokerPluginEventArgs.MidiInputEventMemento))]
        [ProtoBuf.ProtoInclude(104, typeof(global::EventManagement.ImageTreePluginEventArgs.UserKeyEventMemento))]
        [ProtoBuf.ProtoInclude(105, typeof(global::EventManagement.FaderStartEventSourceHost.FaderStartEventSourceHostMemento))]
        [ProtoBuf.ProtoInclude(106, typeof(Hosts.SourceHosts.PathControlEventSourceHost.PathControlEventSourceHostMemento))]
        [ProtoBuf.ProtoInclude(107, typeof(global::EventManagement.FaderEventSourceHost.FaderEventSourceHostMemento))]
        // The data contract LZ4 form that the event manager stores with knows the same subtypes.
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.CueOutputActionEventSourceHost.CueOutputActionEventSourceHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.FunctionEventSourceHost.FunctionEventSourceHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.GroupConverterPluginEventArgs.GpiInputEventMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.RegistryInvokerPluginEventArgs.MidiInputEventMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.ImageTreePluginEventArgs.UserKeyEventMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.FaderStartEventSourceHost.FaderStartEventSourceHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(Hosts.SourceHosts.PathControlEventSourceHost.PathControlEventSourceHostMemento))]
        [System.Runtime.Serialization.KnownType(typeof(global::EventManagement.FaderEventSourceHost.FaderEventSourceHostMemento))]
        public abstract class EventSourceHostMemento : EventModuleHostMemento
        {
            /// <summary>
            /// Serializable data
            /// </summary>
            protected EventSourceHostMemento()
            {
            }

            /// <summary>
            /// Serializable version of the data.
            /// </summary>
            [ProtoBuf.ProtoMember(1)]
            private readonly bool m_bSourceStatusIsIgnored;

            /// <summary>
            /// Tag numbers 1 to 3 identify these fields in saved data, so they must stay fixed once
            /// anything has been saved with them.
            /// </summary>
            [ProtoBuf.ProtoMember(2)]
            private readonly bool m_bSourceIsEventTally = false;

            [ProtoBuf.ProtoMember(3)]
            private readonly bool m_bSwitchFollowsEventTally = false;

            #region EventSourceHostMemento Ctors

            /// <summary>
            /// C'stor. 
            /// </summary>
            /// <param name="eventRoutingId">Id for event this source belongs to.</param>
            /// <param name="moduleRoutingId">Source routing Id.</param>
            /// <param name="sourceStatusIsIgnored">Whether the source status is ignored.</param>
            /// <param name="sourceIsEventTally">Whether the source counts for the event tally.</param>
            /// <param name="switchFollowsEventTally">Whether the switch follows the event tally.</param>
            protected EventSourceHostMemento(
                int eventRoutingId, 
                int moduleRoutingId, 
                bool sourceStatusIsIgnored = false,
                bool sourceIsEventTally = false,
                bool switchFollowsEventTally = false
            )
                : base(eventRoutingId, moduleRoutingId)
            {
                // All three flags are taken once here and are read-only afterwards; a memento is a
                // snapshot and does not follow later changes on the host.
                m_bSourceStatusIsIgnored = sourceStatusIsIgnored;
                m_bSourceIsEventTally = sourceIsEventTally;
                m_bSwitchFollowsEventTally = switchFollowsEventTally;
            }

            #endregion EventSourceHostMemento Ctors

            #region EventSourceHostMemento Properties

            /// <summary>
            /// Source status ignored property.
            /// </summary>
            public bool SourceStatusIsIgnored
            {
                get { return m_bSourceStatusIsIgnored; }
            }

            /// <summary>
            /// Source is event tally property.
            /// </summary>
            public bool SourceIsEventTally
            {
                get { return m_bSourceIsEventTally; }
            }

            /// <summary>
            /// Switch follows event tally property.
            /// </summary>
            public bool SwitchFollowsEventTally
            {
                get { return m_bSwitchFollowsEventTally; }
            }

            #endregion EventSourceHostMemento Properties
        }

        #endregion Protected Class Data

        #region Private Data

        /// <summary>
        /// Throttling budget: the count decays by 50 per 1000 ms of elapsed ticks, and throttling
        /// starts once more than 50 unspent changes have built up.
        /// </summary>
        private const int kStatusChangeRateLimit = 50;
        private const int kFirstIntervalThresholdMs = 1000;
        /// <summary>
        /// Throttling ends when a change arrives more than this many milliseconds after the
        /// previous one.
        /// </summary>
        private const int kSecondInterval = 1000;
        private const int kStatusChangedWaitMs = 1000;

        /// <summary>
        /// Guarded by m_cLocker while it is being decayed; it is compared against the limit after
        /// the lock has been released.
        /// </summary>
        private int m_lStatusChangedCount;
        private bool m_bThrottling;
        private ulong m_lFirstInterval;
        private ulong m_lLastStatusChange;
        private bool m_bKillChangeThread;
        private bool m_bSourceIsEventTally;
        private bool m_bSwitchFollowsEventTally;
        private readonly object m_cLocker = new object();

        #endregion Private Data

        #region EventSourceHost Ctors

        /// <summary>
        /// C'stor.
        /// </summary>
        /// <param name="eventRoutingId">Id for event this source belongs to.</param>
        /// <param name="sourceRoutingId">Source routing Id.</param>
        /// <param name="traceSource">Trace source for diagnostics.</param>
        protected EventSourceHost(int eventRoutingId, int sourceRoutingId, Severity.SeverityTraceSource traceSource)
            : base(eventRoutingId, sourceRoutingId, traceSource)
        {
            // Defaults match the memento defaults, so a host that is never configured behaves like
            // one restored from an all-false memento.
            m_bSourceStatusIsIgnored = false;
            m_bSourceIsEventTally = false;
            m_bSwitchFollowsEventTally = false;

            // One background thread per host delivers status changes. It runs until
            // PrepareForDeletion sets m_bKillChangeThread, and it may take up to
            // kStatusChangedWaitMs to notice that flag.
            Thread changed = new Thread(SourceStatusChangedThread)
            {
                IsBackground = true,
                Name = "EventSourceHost Source Status Changed Thread"
            };
            ThreadManager.Add(changed);
            changed.Start();
        }

        #endregion EventSourceHost Ctors

        #region EventSourceHost Properties

        private bool m_bSourceStatusIsIgnored;

        /// <summary>
        /// If true, source status is ignored, i.e., considered to be false for Event evaluation purposes.
        /// </summary>
        public bool SourceStatusIsIgnored
        {
            get { return m_bSourceStatusIsIgnored; }
            // The setter is private so that every change goes through ConfigureFromMemento or
            // SetSourceStatusIsIgnored. The event is raised only on a real change, never when the
            // same value is assigned again.
            private set
            {
                if (m_bSourceStatusIsIgnored != value)
                {
                    m_bSourceStatusIsIgnored = value;

                    OnSourceStatusIgnoredChanged();
                }
            }
        }
        #endregion EventSourceHost Properties

        #region Derived Class Interface

        #region SourceStatusIgnoredChanged Event

        /// <summary>
        /// Raised when SourceStatusIsIgnored changes.
        /// </summary>
        public event EventHandler SourceStatusIgnoredChanged ;

        /// <summary>
        /// Raises SourceStatusIgnoredChanged with the current value.
        /// </summary>
        protected virtual void OnSourceStatusIgnoredChanged()
        {
            SourceStatusIgnoredChanged?.Invoke(this, new BoolValueEventArgs(m_bSourceStatusIsIgnored));
        }

        #endregion SourceStatusIgnoredChanged Event
        #region SourceIsEventTally

        /// <summary>
        /// Sets/gets whether the source should be counted for evaluation tally.
        /// </summary>
        public bool SourceIsEventTally
        {
            set { m_bSourceIsEventTally = value; }
            get { return m_bSourceIsEventTally; }
        }

        #endregion SourceIsEventTally
        #region SwitchFollowsEventTally

        /// <summary>
        /// Sets/gets whether the switch follows event tally
        /// </summary>
        public bool SwitchFollowsEventTally
        {
            set { m_bSwitchFollowsEventTally = value; }
            get { return m_bSwitchFollowsEventTally; }
        }

        #endregion SwitchFollowsEventTally

        #region IsEnabled

        /// <summary>
        /// Whether the Source is enabled or disabled for calculating the Event status
        /// </summary>
        protected override bool IsEnabled
        {
            get
            {
                // If any link in the chain (manager, event or source) is missing, the source
                // counts as disabled rather than throwing.
                return EventManager.Instance?.FindEventByRoutingId(m_eventRoutingId)
                    ?.FindEventSourceByRoutingId(m_parentRoutingId)?.IsEnabled == true;
            }
        }

        #endregion IsEnabled

        /// <summary>
        /// Stops the source status changed thread before deletion.
        /// </summary>
        public override void PrepareForDeletion()
        {
             // Only signals the worker thread; the loop exits after at most one more wait of
             // kStatusChangedWaitMs.
             m_bKillChangeThread = true;
            base.PrepareForDeletion();
        }

        #endregion Derived Class Interface

        #region Functional Methods

         /// <summary>
         /// Gets the name of the owning event and the display index of this source.
         /// </summary>
         /// <param name="eventName">Name of the owning event.</param>
         /// <param name="sourceIndex">One-based index of this source, or "-" if not found.</param>
         private void GetEventNameAndSourceIndex(out string eventName, out string sourceIndex)
         {
             // No null checks here. The owning event must still be registered with the manager
             // when a throttling warning is raised.
             Event parentEvent = EventManager.Instance.FindEventByRoutingId(m_eventRoutingId);
             var eventSourceIndex = parentEvent.FindEventSourceIndexByRoutingId(m_parentRoutingId);
             eventName = parentEvent.Name;
             // The stored index is zero-based and is shown one-based, so index 2 is displayed as
             // "3"; "-" is shown when the source is not found.
             sourceIndex = !eventSourceIndex.HasValue ? "-" : (eventSourceIndex + 1).ToString();
         }
        
        /// <summary>
        /// Check whether the source status is changing rapidly.
        /// If so, ignore, so that we don't tie everything up.
        /// </summary>
        private void CheckStatusChangeRate()
        {
            ulong nTickCount = EnvironmentEx.TickCount64;

            if (!m_bThrottling)
            {
                lock (m_cLocker)
                {
                    m_lStatusChangedCount++;
                    // Converts elapsed time into decay units. For example, 300 ms since
                    // m_lFirstInterval gives 300*50/1000 = 15, so 15 is taken off the count and
                    // the interval restarts. If less than 20 ms has passed the result truncates to
                    // 0 and the count only grows.
                    int nTicks = (int) ((nTickCount - m_lFirstInterval)*(double)kStatusChangeRateLimit/kFirstIntervalThresholdMs);

                    // Handle unexpected rollover in nTickCount.
                    if (nTicks < 0)
                        nTicks = int.MaxValue;

                    // m_lFirstInterval moves forward only when at least one unit has decayed. This
                    // stops frequent calls from losing the fractional time they have accumulated.
                    if (nTicks > 0)
                    {
                        m_lStatusChangedCount -= nTicks;
                        m_lFirstInterval = nTickCount;
                    }
                    m_lStatusChangedCount = Math.Max(m_lStatusChangedCount, 0); // < 0 isn't much help.
                }

                // Read outside the lock, so the user warning and trace are raised at most once per
                // throttling episode, because m_bThrottling is set immediately afterwards.
                if (m_lStatusChangedCount > kStatusChangeRateLimit)
                {
                    m_bThrottling = true;

                    GetEventNameAndSourceIndex(out string eventName, out string sourceIndex);
                    StatusBarLib.StatusBar.SendMessage(
                        new WarningMsgEventArgs(
                            $@"Event ""{eventName}"", Source {sourceIndex} firing too often and now being restricted."));

                    TraceEvent(TraceEventType.Information, 0, "CheckStatusChangeRate throttling input from source {0} for Event {1} as it's firing too often.",
                                                sourceIndex, eventName);
                }
            }
            else if (nTickCount - m_lLastStatusChange > kSecondInterval)
            {
                m_bThrottling = false;

                GetEventNameAndSourceIndex(out string eventName, out string sourceIndex);
                TraceEvent(TraceEventType.Information, 0, "CheckStatusChangeRate cancelled throttling of source {0} for Event {1}.",
                                            sourceIndex, eventName);
            }

            // Updated on every call, throttled or not, so throttling lasts until the source has
            // been quiet for longer than kSecondInterval.
            m_lLastStatusChange = nTickCount;
        }
        #endregion Functional Methods

         #region StatusChanged Methods
        
        /// <summary>
        /// Updated values
        /// </summary>
        /// <param name="status">The new status.</param>
        protected sealed override void OnStatusChanged(EventArgs status)
        {
            // Only counts the change and wakes the worker. Status delivery happens on the worker
            // thread, so several changes between wakes collapse into a single delivery.
            CheckStatusChangeRate();
            m_autoResetEvent.Set();
        }

        #region StatusChangedThread
        #region Private Members

        private readonly AutoResetEvent m_autoResetEvent = new AutoResetEvent(false);

        #endregion  Private Members
        private void SourceStatusChangedThread()
        {
            ThreadManager.Add();
            while (!m_bKillChangeThread)
            {
                try
                {
                    // The timeout lets the loop re-check m_bKillChangeThread even when no changes
                    // arrive.
                    if (m_autoResetEvent.WaitOne(kStatusChangedWaitMs))
                    {
                        EventManager.Instance.IncrementInhibitFlag();
                        base.OnStatusChanged(CurrentStatus);
                        // A pulse is delivered once and then reset to False, so it reads as a
                        // momentary event and not a held state.
                        if (CurrentStatus is EventStatusPulseValueEventArgs)
                            SetCurrentStatus(BoolValueEventArgs.False);
                        EventManager.Instance.DecrementInhibitFlag(false);
                        // While throttled, each delivery is followed by a 250 ms pause, capping
                        // delivery at about four per second.
                        if (m_bThrottling)
                            Thread.Sleep(250);
                    }
                }
                catch (Exception ex)
                {
                    // Exceptions are logged and the loop carries on, so one failing delivery does
                    // not stop later status changes.
                    TraceEvent(TraceEventType.Error, 0, "Exception thrown in SourceStatusChangedThread: {0}", ex);
                }
            }
        }

        #endregion StatusChangedThread
        #endregion StatusChanged Methods

        #region StubModuleHost Overrides

        /// <summary>
        /// Applies the source settings from the event args.
        /// </summary>
        /// <param name="args">The settings.</param>
        /// <param name="owner">The owning event.</param>
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            // Settings of any other type are ignored, leaving all flags unchanged.
            if (args is EventSourceSettingsValueEventArgs newArgs)
            {
                SetSourceStatusIsIgnored(newArgs.SourceStatusIsIgnored);
                SourceIsEventTally = newArgs.SourceIsEventTally;
                SwitchFollowsEventTally = newArgs.SwitchFollowsEventTally;
                EventSource eventSource = EventManager.Instance?.FindEventByRoutingId(m_eventRoutingId)?.FindEventSourceByRoutingId(
                        m_parentRoutingId);
                // The enabled flag lives on the EventSource record rather than on this host, so it
                // is dropped if the source is not found.
                if (eventSource != null)
                    eventSource.IsEnabled = newArgs.IsEnabled;
            }
        }

        /// <summary>
        /// Initializes object from Memento.
        /// </summary>
        /// <param name="memento">The saved data.</param>
        /// <param name="owner">The owning event.</param>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            if (memento is EventSourceHostMemento source)
            {
                // Unlike ConfigureFromEventArgs, restoring from a memento does not touch the
                // enabled flag.
                SourceStatusIsIgnored = source.SourceStatusIsIgnored;
                SourceIsEventTally = source.SourceIsEventTally;
                SwitchFollowsEventTally = source.SwitchFollowsEventTally;
            }
        }

        /// <summary>
        /// API exposed for Source Status.
        /// </summary>
        /// <param name="statusIsIgnored">Whether the source status is ignored.</param>
        public void SetSourceStatusIsIgnored(bool statusIsIgnored)
        {
            SourceStatusIsIgnored = statusIsIgnored;
        }

        protected override void RequestStateDisplay()
        {
        }
        #endregion StubModuleHost Overrides
    }
    #endregion EventSourceHost Class Methods
}
