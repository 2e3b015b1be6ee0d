/*
 * Models one event source module: its type, whether it may act as the event's tally, and an LED
 * state control tied to the source's routing path. Setup builds and assigns that control once
 * Settings exist, and Dispose destroys it again under the same lock. Network updates change the
 * type and tally flag. They then either update the settings in place or, when the incoming
 * settings are of another kind, dispose them and build new ones.
 */
using System.Linq;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.OutputActionLib;
using PRIRORA.Severity;
using PRIRORA.UIFramework.Assigner;


namespace PRIRORA.ViewModel.Events
{
    using Assigner = PRIRORA.AssignerLib.Assigner;
    public class EventSource : EventModule<EventSourceType>
    {
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("EventManagerVM.EventSource", SourceLevels.Warning);

        private bool m_isEventTally;
        private readonly string m_assignerControlSuffix;
        private bool m_isSetup = false;
        private readonly object m_setupSync = new object();
        private readonly LedAssignerControlViewModel m_state;

        /// <summary>
        /// Every value of EventSourceType, read once from the enum.
        /// </summary>
        public static readonly IEnumerable<EventSourceType> EventSourceTypeValues = Enum.GetValues(typeof(EventSourceType)).Cast<EventSourceType>();


        /// <summary>
        /// The suffix is appended to the state control name, so several views of the same source
        /// can build controls with distinct names; null becomes an empty suffix.
        /// </summary>
        public EventSource(int uniqueId, bool eventSourceCanBeTally, string assignerControlSuffix = null) :
            base(uniqueId)
        {
            m_isEventTally = eventSourceCanBeTally;
            // Keeps EventSourceIsValidType notices in step with type changes raised by the base.
            TypeChanged += EventSource_EventModule_TypeChanged;

            m_assignerControlSuffix = assignerControlSuffix ?? String.Empty;

            // Built here so EventSourceState is never null, even before Setup.
            m_state = new LedAssignerControlViewModel();
        }


        public bool EventSourceCanBeTally
        {
            get
            {
                return m_isEventTally;
            }
            set
            {
                if (!value.Equals(m_isEventTally))
                {
                    m_isEventTally = value;
                    OnPropertyChanged();
                }
            }
        }


        public LedAssignerControlViewModel EventSourceState
        {
            get
            {
                return m_state;
            }
        }


        public bool EventSourceIsValidType
        {
            get
            {
                return Type != EventSourceType.None;
            }
        }


        private void EventSource_EventModule_TypeChanged(object sender, EventArgs e)
        {
            OnPropertyChanged(nameof(EventSourceIsValidType));
        }


        internal void Setup()
        {
            Load();

            // The flag and lock make repeated or concurrent calls build the control only once.
            // Without Settings there are no routing ids, so setup waits for a later call.
            lock (m_setupSync)
            {
                if ((!m_isSetup) && Settings != null)
                {
                    TraceEvent(TraceEventType.Verbose, 0, "Building State Control ({0})", m_assignerControlSuffix);

                    // The control is built inside a scope keyed by the event and module routing
                    // ids. It is then assigned to the remote EventSourceState function on the same
                    // path, so its LED follows that source's state.
                    using (
                        var scope =
                            new AssignerScope
                            {
                                Regularity = AssignerRegularity.EventSourcePath,
                                Regular = Settings.EventRoutingId,
                                Index = Settings.ModuleRoutingId
                            })
                    {
                        scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                        {
                            { m_state, "EventSourceState" + m_assignerControlSuffix }
                        });
                    }

                    TraceEvent(TraceEventType.Verbose, 0, "Assigning State Control ({0})", m_assignerControlSuffix);
                    Assigner.TheAssigner.AssignById(m_state.ControlId, AssignerControlLocation.Control, new FunctionId("EventSourceState", AssignerRegularity.EventSourcePath, Settings.EventRoutingId, Settings.ModuleRoutingId), AssignerFunctionLocation.Remote);

                    m_isSetup = true;
                }
            }
        }


        protected override void Dispose(bool disposing)
        {
            try
            {
                TraceEvent(TraceEventType.Verbose, 0, "Disposing: {0}", disposing);

                if (disposing)
                {
                    lock (m_setupSync)
                    {
                        // Only a control that Setup built is destroyed; clearing the flag lets a
                        // later Setup build it again.
                        if (m_isSetup)
                        {
                            TraceEvent(TraceEventType.Verbose, 0, "Destroying State Control ({0})", m_assignerControlSuffix);
                            m_state.DestroyAssignerControl();
                            m_isSetup = false;
                        }
                    }
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }


        public void UpdateFromEventArgs(EventSourceValueEventArgs eventArgs)
        {
            TraceEvent(TraceEventType.Information, 0, "Updating from EventArgs");

            // Args for another source, or null args, are dropped without changes.
            if (eventArgs == null || eventArgs.UniqueId != UniqueId) return;

            Type = eventArgs.Type;
            EventSourceCanBeTally = eventArgs.EventSourceCanBeTally;

            // Settings of a different kind cannot be updated in place, so the old object is
            // disposed before the new one is built from the args.
            if (Settings == null || !Settings.IsCompatibleWithEventArgs(eventArgs.Settings))
            {
                Settings?.Dispose();
                Settings = EventSourceSettings.BuildFromEventArgs(eventArgs.Settings);
            }
            else
            {
                Settings.UpdateFromEventArgs(eventArgs.Settings);
            }
        }


        protected override void TraceEvent(TraceEventType eventType, int id, string format, params object[] args)
        {
            // Checking the switch first avoids building the trace string for levels that are
            // filtered out.
            if (s_trace.Switch.ShouldTrace(eventType))
            {
                s_trace.TraceEvent(eventType, id, BuildTraceString(format), args);
            }
        }
    }
}
