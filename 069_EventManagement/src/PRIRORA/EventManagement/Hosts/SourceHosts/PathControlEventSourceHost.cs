/*
 * Turns path control keys into an event source. For each assigned path that exists and is in use,
 * it binds a control on the global Assigner to the single trigger function created in Build, and
 * turns that function's switch presses into this source's on/off status. m_assignments holds the
 * bound controls: Configure adds entries, Detach removes them, and mementos and settings args read
 * its keys. While attached, the owning event's name becomes the control legend and its tally
 * drives the LED, and InUseChanged notifications detach any path that goes away.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using ProtoBuf;
using PRIRORA.AssignerLib;
using PRIRORA.EventManagement.Hosts.AudioServerInterfaces;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.EventManagement.Hosts.SourceHosts
{
    public class PathControlEventSourceHost : EventSourceHost
    {
        #region Member Fields

        private UserKeyAction m_action;
        /// <summary>
        /// Stopwatch timestamp recorded by the fall-through branch of OnFunctionTriggered; releases
        /// measure hold time against it.
        /// </summary>
        private long m_lastPressTimestamp;
        /// <summary>
        /// Status saved in that same branch, so a later release can set its inverse.
        /// </summary>
        private bool m_toggleState;
        /// <summary>
        /// Created once by Build and cleared by Destroy. While it is null, Configure binds no
        /// controls.
        /// </summary>
        private EventTriggerAssignerFunction m_eventFunction;
        /// <summary>
        /// The event this source serves, kept from the first successful Configure.
        /// </summary>
        private Event m_event;
        /// <summary>
        /// Keys are the current assignments and values are the bound controls, so Detach can rebind
        /// each control to no function.
        /// </summary>
        private readonly Dictionary<PathControlPathAssignment, ControlId> m_assignments;

        #endregion


        /// <summary>
        /// Snapshot of the assignment list and the action, using protobuf member numbers 1 and 2.
        /// </summary>
        [Serializable]
        [ProtoContract]
        public class PathControlEventSourceHostMemento : EventSourceHostMemento
        {
            [ProtoMember(1)] 
            private readonly List<PathControlPathAssignment> m_pathAssignments;

            [ProtoMember(2)]
            private readonly UserKeyAction m_action;
            
            public PathControlEventSourceHostMemento()
            {
                m_pathAssignments = new List<PathControlPathAssignment>();
            }

            public PathControlEventSourceHostMemento(int eventRoutingId, int moduleRoutingId, List<PathControlPathAssignment> pathAssignments, UserKeyAction action, bool sourceStatusIsIgnored, bool switchFollowsEventTally) 
                : base(eventRoutingId, moduleRoutingId, sourceStatusIsIgnored, false, switchFollowsEventTally)
            {
                m_pathAssignments = pathAssignments;
                m_action = action;
            }

            public List<PathControlPathAssignment> PathControlAssignments
            {
                get { return m_pathAssignments; }
            }

            public UserKeyAction Action
            {
                get { return m_action; }
            }
        }

        /// <summary>
        /// !!Make sure, if any more fields are added to the Memento, that you update CollateEventArgsForDuplication() below!!
        /// </summary>
        /// <returns></returns>
        public override EventModuleHostMemento CreateMemento()
        {
            return new PathControlEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId, PathControlPathAssignments, Action, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new PathControlEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, PathControlPathAssignments, Action, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            // A duplicate keeps enablement, status and flags, but gets an empty assignment list
            // and the Once action, so configuring it binds no controls.
            return new PathControlEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool, new List<PathControlPathAssignment>(), UserKeyAction.Once, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        #region Properties

        /// <summary>
        /// Name for events
        /// </summary>
        protected override string DebugTracableTypeName { get { return "PathControlEventSourceHost"; } }

        /// <summary>
        /// Get/Set the action for the event
        /// </summary>
        public UserKeyAction Action
        {
            get { return m_action; }
            private set { m_action = value; }
        }

        /// <summary>
        /// Path control event Path Assignment
        /// </summary>
        public List<PathControlPathAssignment> PathControlPathAssignments
        {
            // Returns a fresh list on every call. Loops can therefore call Detach while iterating
            // without modifying the dictionary being enumerated, and edits to the result never
            // reach m_assignments.
            get { return new List<PathControlPathAssignment>(m_assignments.Keys); }
        }

        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="sourceRoutingId"></param>
        /// <param name="eventRoutingId"></param>
        /// <param name="traceSource"></param>
        public PathControlEventSourceHost(int eventRoutingId, int sourceRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, sourceRoutingId, traceSource)
        {
            m_assignments = new Dictionary<PathControlPathAssignment, ControlId>();
            Action = UserKeyAction.Once;
        }

        /// <summary>
        /// Looks up the path and returns whether it is in use.
        /// </summary>
        /// <param name="regularity"></param>
        /// <param name="regular"></param>
        /// <param name="paths"></param>
        /// <returns></returns>
        private bool FindPath(AssignerRegularity regularity, int regular, out IEventManagerAccessiblePath paths)
        {
            // Null means no path is wanted, so it yields null without tracing an error.
            if (regularity == AssignerRegularity.Null)
            {
                paths = null;
            }
            else
            {
                paths = Singleton<EventManager>.Instance.PathAccessor.GetPath(regularity, regular);
                if (paths == null) TraceEvent(TraceEventType.Error, 0, "Failed to find Path for {0} {1}", regularity, regular);
            }

            // Returns true only when the path exists and reports InUse. A path that is found but
            // unused is still returned in paths, which Detach relies on to unsubscribe.
            return (paths != null) && paths.InUse;
        }

        /// <summary>
        /// Handles InUseChanged. Each assignment whose path is now missing or unused is detached,
        /// and the event manager is asked to update the selected module once per detached path.
        /// </summary>
        private void Update(object sender, EventArgs e)
        {
            foreach (var path in PathControlPathAssignments)
            {
                IEventManagerAccessiblePath p;
                if (!FindPath(path.Regularity, path.Regular, out p))
                {
                    Detach(path);
                    Singleton<EventManager>.Instance.RequestUpdateSelectedModule(m_eventRoutingId, m_parentRoutingId);
                }
            }
        }

        /// <summary>
        /// Construct from a memento/restoration
        /// </summary>
        public override void Build()
        {
            base.Build();
            // The null check stops repeated Build calls from creating a second trigger function;
            // after Destroy clears it, Build creates a new one.
            if (m_eventFunction == null)
            {
                m_eventFunction = Singleton<EventManager>.Instance.CreateEventTriggerAssignerFunction(this.m_eventRoutingId, EventSourceType.PathControls, 0);
                m_eventFunction.Triggered += OnFunctionTriggered;
            }
        }

        private void Configure(Event toPatch, AssignerRegularity regularity, int regular, int routingId)
        {
            IEventManagerAccessiblePath p;
            if (FindPath(regularity, regular, out p))
            {
                TraceEvent(TraceEventType.Information, 0, string.Format(@"Attaching to event for '{0}' '{1}' Control Index '{2}'", regularity, regular, routingId));
                PathControlPathAssignment assignment = new PathControlPathAssignment
                {
                    Regularity = regularity,
                    Regular = regular,
                    PathControlIndex = routingId
                };

                p.InUseChanged += Update;
                if (m_event == null)
                {
                    m_event = toPatch;
                }
                // One source serves one event: m_event keeps the first owner, and a different
                // owner here only trips the assertion.
                PriroraAssert.Assert(m_event == toPatch, @"PathControlEventSource attaching to new event, but already attached to a different event");

                // If Build has not run yet, the path stays subscribed but no control is bound and
                // no assignment is recorded.
                if (m_eventFunction != null && m_event != null)
                {
                    m_event.NameChanged += OnEventNameChanged;
                    OnEventNameChanged(m_event, null);
                    m_event.EventTallyStateChanged += OnEventTallyStateChanged;
                    m_eventFunction.SetInputValidity(InputValidity.Valid);
                    m_eventFunction.SetOutputValidity(OutputValidity.Valid);

                    // Points the control at the trigger function's id and records it. An
                    // assignment that is already present only produces a warning.
                    if (!m_assignments.ContainsKey(assignment))
                    {
                        var control = new ControlId("PathEventFunctionControl", regularity, regular, routingId);
                        PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, AssignerControlLocation.NonFramePathControl, m_eventFunction.Id, AssignerFunctionLocation.Toolbar);
                        m_assignments[assignment] = control;
                    }
                    else
                    {
                        TraceEvent(TraceEventType.Warning, 0, string.Format(@"Path control {0} is already assigned", assignment));
                    }
                }
            }
            else
            {
                // A Null regularity is a deliberate "no control" choice, so it is traced as
                // information; other paths that are unresolved or unused are traced as errors.
                TraceEvent(
                    regularity == AssignerRegularity.Null ? TraceEventType.Information : TraceEventType.Error, 0, string.Format(@"Not Attaching to event for '{0}' '{1}' Control Index '{2}' as Path not valid.", regularity, regular, routingId));
            }
        }

        /// <summary>
        /// Mirrors the event tally on the control's LED, and also sets the source status from the
        /// tally when SwitchFollowsEventTally is set. Args that are not BoolValueEventArgs are
        /// ignored.
        /// </summary>
        private void OnEventTallyStateChanged(object sender, EventArgs eventArgs)
        {
            var v = eventArgs as BoolValueEventArgs;
            if (v != null)
            {
                m_eventFunction?.SendToDisplays(v.BoolValue ? LedValueEventArgs.On : LedValueEventArgs.Off);

                if (SwitchFollowsEventTally)
                {
                    SetCurrentStatus(v);
                }
            }
        }

        private void OnEventNameChanged(object sender, EventArgs eventArgs)
        {
            if (m_event != null)
            {
                m_eventFunction?.ReplaceLegends(new[] {m_event.Name}, true);
            }
        }

        private void OnFunctionTriggered(object sender, EventArgs eventArgs)
        {
            var v = eventArgs as SwitchValueEventArgs;
            // AllOff, DoubleTap and non-switch args are ignored. Press and SubsequentCount count
            // as a press, and every other switch value counts as a release.
            if (v != null && v.SwitchValue != SwitchEventType.AllOff && v.SwitchValue != SwitchEventType.DoubleTap)
            {
                var press = v.SwitchValue == SwitchEventType.Press || v.SwitchValue == SwitchEventType.SubsequentCount;
                // Held applies only to releases: the Stopwatch ticks since the last recorded press
                // must exceed PressHoldDuration in milliseconds. For example, with a Frequency of
                // 10,000,000 and a duration of 500, the threshold is 5,000,000 ticks.
                var isHeld = !press && Stopwatch.GetTimestamp() - m_lastPressTimestamp > Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration / 1000.0;
                var attr = CurrentStatus as BoolValueEventArgs;
                var state = attr != null && attr.BoolValue;
                // Once mode toggles the status on each press and leaves it unchanged on release.
                if (Action == UserKeyAction.Once)
                {
                    if (press)
                    {
                        state = !state;
                    }
                }
                else if (Action == UserKeyAction.Continuous && !press && !isHeld)
                {
                    // Continuous mode: a short release sets the inverse of the status saved at the
                    // press, so a tap latches or unlatches. A long hold instead acts momentarily
                    // through the fall-through branch.
                    state = !m_toggleState;
                }
                else if (Action == UserKeyAction.EdgeIfHeld && !press && isHeld)
                {
                    // EdgeIfHeld mode is the reverse: a held release toggles from the saved
                    // status, while a short release falls through and turns the status off.
                    state = !m_toggleState;
                }
                else
                {
                    // Fall-through for presses in Continuous or EdgeIfHeld mode and for releases
                    // no branch above handles: it saves the status, follows the key and restarts
                    // the hold timer. For example, in Continuous mode starting from off, a press
                    // sets on, and a quick release then sets the inverse of the saved off, so the
                    // status stays on.
                    m_toggleState = state;
                    state = press;
                    m_lastPressTimestamp = Stopwatch.GetTimestamp();
                }

                SetCurrentStatus(state ? BoolValueEventArgs.True : BoolValueEventArgs.False);
            }
        }

        /// <summary>
        /// Deconstruct
        /// </summary>
        public override void Destroy()
        {
            // Iterates a copy of the keys because Detach removes each entry. Every bound control
            // is rebound to no function before the trigger function is dropped.
            foreach (var path in PathControlPathAssignments)
            {
                Detach(path);
            }

            if (m_eventFunction != null)
            {
                m_eventFunction.Triggered -= OnFunctionTriggered;
                m_eventFunction = null;
            }

            m_event = null;

            base.Destroy();
        }

        /// <summary>
        /// Undoes one assignment: it unsubscribes from the path if the path still resolves, rebinds
        /// the control to the Assigner's NoFunction and removes the entry. A missing entry is only
        /// traced.
        /// </summary>
        private void Detach(PathControlPathAssignment control)
        {
            IEventManagerAccessiblePath p;
            FindPath(control.Regularity, control.Regular, out p);
            if (p != null)
            {
                p.InUseChanged -= Update;
            }

            ControlId id;
            if (m_assignments.TryGetValue(control, out id))
            {
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(id, AssignerControlLocation.NonFramePathControl, PRIRORA.AssignerLib.Assigner.TheAssigner.NoFunction.Id, AssignerFunctionLocation.Toolbar);
                m_assignments.Remove(control);
            }
            else
            {
                TraceEvent(TraceEventType.Verbose, 0, string.Format(@"Failed to detach assigned path control {0} from event {1}", control, m_event != null ? m_event.Name : "Null"));
            }

            // This block and the event unsubscription below run whether or not an entry was found.
            // The function returns to undefined validity and default legends until Configure
            // subscribes again.
            if (m_eventFunction != null)
            {
                m_eventFunction.SetOutputValidity(OutputValidity.Undefined);
                m_eventFunction.SetInputValidity(InputValidity.Unknown);
                m_eventFunction.ResetLegends();
            }

            if (m_event != null)
            {
                m_event.NameChanged -= OnEventNameChanged;
                m_event.EventTallyStateChanged -= OnEventTallyStateChanged;
            }
        }

        /// <summary>
        /// Method for configuring from GUI.
        /// </summary>
        public void Configure(List<PathControlPathAssignment> pathAssignments, Event owner)
        {
            foreach (var path in pathAssignments)
            {
                if (m_assignments.ContainsKey(path))
                {
                    TraceEvent(TraceEventType.Warning, 0, string.Format(@"Path event is already assigned to a control for path {0}", path));
                    continue;
                }

                // A Null entry releases the first existing assignment, so choosing "no
                // control" clears a previous control.
                if (path.Regularity == AssignerRegularity.Null && PathControlPathAssignments.Count > 0)
                {
                    Detach(PathControlPathAssignments[0]);
                }
                else
                {
                    // For a new path this finds no entry and only traces, but it still removes the
                    // event handlers, so the Configure call below subscribes them once rather than
                    // twice.
                    Detach(path);
                }

                // Configure with Null only traces and attaches nothing.
                Configure(owner, path.Regularity, path.Regular, path.PathControlIndex);
            }
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            // Base settings are applied first. The action and assignments are read only when the
            // memento is the path-control type.
            base.ConfigureFromMemento(memento, owner);
            var pathMem = memento as PathControlEventSourceHostMemento;
            if (pathMem != null)
            {
                Action = pathMem.Action;
                Configure(pathMem.PathControlAssignments, owner);
            }
        }

        /// <summary>
        /// Method for configuring from GUI.
        /// </summary>
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            var pathSettings = args as PathControlEventSourceSettingsValueEventArgs;
            if (pathSettings != null)
            {
                Action = pathSettings.Action;
                Configure(pathSettings.PathControlAssignments, owner);
            }
        }

        // Debug
        public override void InvokeTest(bool on)
        {
            if (m_eventFunction != null)
            {
                // Sends a simulated press or release through the normal trigger handler, so the
                // mode and hold timing apply just as for a real key. Nothing happens while no
                // trigger function exists.
                OnFunctionTriggered(null, on ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
            }
        }
    }

}
