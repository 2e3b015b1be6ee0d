/*
 * Holds the shared state of an event module host: its event and parent routing ids, a trace
 * source, and the current status guarded by a reader-writer lock. Each status change goes through
 * the CurrentStatus setter. The setter ignores a value equal to the current one. Otherwise it
 * brackets the swap, the StatusChanged notification and the display request with the
 * EventManager's inhibit flag. Subclasses supply firing, configuration and memento creation, while
 * the virtual Build, Update and Destroy only write verbose traces.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.Threading;
using ProtoBuf;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using ModuleCreationType = PRIRORA.NetworkTypes.EventManagement.Display.ModuleCreationType;

namespace PRIRORA.EventManagement
{
    public abstract class EventModuleHost
    {

        /// <summary>
        /// <see cref="SeverityTraceSource"/> for tracing all this host's messages.
        /// </summary>
        private readonly SeverityTraceSource m_traceSource;

        /// <summary>
        /// Never assigned here, so both stay false; subclasses report otherwise by overriding
        /// IsRoutable or IsEnabled.
        /// </summary>
        private readonly Boolean m_isRoutable;
        private readonly Boolean m_enabled;

        protected readonly Int32 m_eventRoutingId;
        protected readonly Int32 m_parentRoutingId;

        private ModuleCreationType m_moduleCreationType;
        /// <summary>
        /// Starts as EventArgs.Empty rather than null, so the setter's null check passes on the
        /// first change.
        /// </summary>
        private EventArgs m_currentStatus = EventArgs.Empty;
        /// <summary>
        /// Recursive locking lets the same thread take the lock again while already holding it.
        /// </summary>
        private readonly ReaderWriterLockSlim m_currentStatusLock = new ReaderWriterLockSlim(LockRecursionPolicy.SupportsRecursion);

        protected EventModuleHost(Int32 eventRoutingId, Int32 parentRoutingId, SeverityTraceSource traceSource)
        {
            // TraceEvent dereferences the trace source, so a null one would fail on the first
            // trace.
            PriroraAssert.Assert(traceSource != null);

            m_eventRoutingId = eventRoutingId;
            m_parentRoutingId = parentRoutingId;
            m_traceSource = traceSource;
        }

        /// <summary>Allows the host to say whether it can output data.</summary>
        public virtual Boolean IsRoutable
        {
            get { return m_isRoutable; }
        }

        protected virtual Boolean IsEnabled
        {
            get { return m_enabled; }
        }

        /// <summary>Gets the current state of the host.</summary>
        public EventArgs CurrentStatus
        {
            get
            {
                using (m_currentStatusLock.Read("CurrentStatus"))
                    return m_currentStatus;
            }
            private set
            {
                // A value that Equals the current status causes no swap, notification, display
                // request or inhibit change.
                if (m_currentStatus != null && !m_currentStatus.Equals(value))
                {
                    // IncrementInhibitFlag runs before the swap and DecrementInhibitFlag(false) after notification;
                    // this order brackets the whole change.
                    Singleton<EventManager>.Instance.IncrementInhibitFlag();

                    using (m_currentStatusLock.Write("CurrentStatus"))
                    {
                        m_currentStatus = value;
                        TraceEvent(TraceEventType.Information, 0, "Updating CurrentStatus to {0}", m_currentStatus);
                    }

                    // Notification and display run after the write lock is released, so handlers,
                    // including Fire in destination hosts, can read CurrentStatus.
                    OnStatusChanged(value);
                    RequestStateDisplay();

                    Singleton<EventManager>.Instance.DecrementInhibitFlag(false);
                }
            }
        }

        public Boolean CurrentStatusBool
        {
            get
            {
                // A null or non-bool status reads as false.
                return (CurrentStatus as BoolValueEventArgs)?.BoolValue ?? false;
            }
        }

        public event EventHandler StatusChanged;
        protected virtual void OnStatusChanged(EventArgs status)
        {
            // Handlers run synchronously on the thread that set the status.
            StatusChanged?.Invoke(this, status);
        }

        public ModuleCreationType CreationType
        {
            get { return m_moduleCreationType; }
            set { m_moduleCreationType = value; }
        }

        protected void TraceEvent(TraceEventType eventType, Int32 id, String format, params Object[] args)
        {
            // The switch is checked first, so no string is built for filtered levels. The prefix
            // is put in front of the format string, so the args still fill its placeholders. For
            // example, MidiOutputEventDestinationHost with ids 3 and 7 traces
            // "MidiOutputEventDestinationHost (3.7): Building Host".
            if (m_traceSource.Switch.ShouldTrace(eventType))
            {
                var builder = new StringBuilder();
                builder.Append(String.Format("{0} ({1}.{2}): ", DebugTracableTypeName, m_eventRoutingId, m_parentRoutingId));
                builder.Append(format);
                m_traceSource.TraceEvent(eventType, id, builder.ToString(), args);
            }
        }

        protected abstract String DebugTracableTypeName { get; }

        public virtual void PrepareForDeletion()
        {
            Destroy();
        }

        public virtual IRoutable GetRoutable()
        {
            return null;
        }

        public virtual void Build()
        {
            TraceEvent(TraceEventType.Verbose, 0, "Building Host");
        }

        protected virtual void Update()
        {
            TraceEvent(TraceEventType.Verbose, 0, "Updating Host");
        }

        public void UpdateIfAllowed()
        {
            // Update runs only while the EventManager allows module updates; otherwise the call
            // does nothing.
            if (Singleton<EventManager>.Instance.AllowEventModuleUpdates)
            {
                Update();
            }
        }

        public virtual void Destroy()
        {
            TraceEvent(TraceEventType.Verbose, 0, "Destroying Host");
        }

        public virtual void InvokeTest(Boolean on)
        {
            // Goes through the setter, so a test takes the full change path; destination hosts
            // override this.
            CurrentStatus = BoolValueEventArgs.GetBoolValueEventArgs(on);
        }

        public virtual EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            return CollateEventArgs();
        }

        public abstract void ConfigureFromMemento(EventModuleHostMemento memento, Event owner);
        public abstract void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner);
        /// <summary>
        /// Does nothing by default; hosts override it to remap settings saved by an older version.
        /// </summary>
        public virtual void UpdateData(Int32 oldMajorVersion, Int32 oldMinorVersion) { }

        public virtual void SetCurrentStatus(EventArgs currentStatus)
        {
            CurrentStatus = currentStatus;
        }

        public abstract EventModuleHostMemento CreateMemento();
        public abstract EventModuleSettingsValueEventArgs CollateEventArgs();
        protected abstract void RequestStateDisplay();

        [Serializable]
        [ProtoContract]
        [ProtoInclude(100, typeof(EventSourceHost.EventSourceHostMemento))]
        [ProtoInclude(101, typeof(EventDestinationHost.EventDestinationHostMemento))]
        public abstract class EventModuleHostMemento : ProjectMemento
        {
            /// <summary>
            /// Protobuf fields 1 and 2; tags 100 and 101 on the class select the source or
            /// destination subtype.
            /// </summary>
            [ProtoMember(1)]
            private readonly Int32 m_eventRoutingId;

            [ProtoMember(2)]
            private readonly Int32 m_moduleRoutingId;

            protected EventModuleHostMemento()
            {
            }

            protected EventModuleHostMemento(Int32 eventRoutingId, Int32 moduleRoutingId)
            {
                m_eventRoutingId = eventRoutingId;
                m_moduleRoutingId = moduleRoutingId;
            }
        }
    }
}
