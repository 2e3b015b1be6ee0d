/*
 * Turns fader gain and mute readings from the assigner into a true/false event-source status, and
 * adds console menu levels for inspecting and acting on the EventManager's events. During Update,
 * a fader host binds one gain control and one mute control for each regular whose path is in use.
 * It caches what their DisplayChanged events report and re-derives the status whenever either
 * value changes. Update always tears down through Destroy before it rebuilds. Configuration
 * arrives by memento or settings args, is stored and applied through SetPath, and is read back out
 * by CreateMemento and CollateEventArgs. The fader-start variant fixes the gain threshold and
 * takes its direction from its action, while the console classes register their commands on a
 * parent level as they are constructed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.EventManagement.Hosts.AudioServerInterfaces;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.Severity;
using PRIRORA.CmdInterp;

namespace PRIRORA.EventManagement
{
    #region IO Action Behaviours
    #region Fader
    /// <summary>
    /// Status is true while at least one watched regular is triggered. The watched set is either
    /// the configured m_regular or, with m_ignoreRegular, every regular AssignerRegularityHelper
    /// lists for the regularity. Controls exist only for those regulars whose path is in use.
    /// </summary>
    internal class FaderEventSourceHost : EventSourceHost
    {
        /// <summary>
        /// The regular number is appended to these prefixes, so regular 3 gives
        /// FaderEventSourceHost_Gain3 and each regular's controls get distinct ids under this
        /// routing pair.
        /// </summary>
        private const string GainControlPrefix = "FaderEventSourceHost_Gain";
        private const string MuteControlPrefix = "FaderEventSourceHost_Mute";

        protected AssignerRegularity m_regularity;
        protected int m_regular;
        /// <summary>
        /// Controls are keyed by regular. Update fills both dictionaries together, so they hold the
        /// same keys, and Destroy empties them.
        /// </summary>
        protected Dictionary<int, EventAssignerControl> m_gainControls = new Dictionary<int, EventAssignerControl>();
        protected Dictionary<int, EventAssignerControl> m_muteControls = new Dictionary<int, EventAssignerControl>();
        /// <summary>
        /// Latest gain and mute readings per regular, written by the display handlers and cleared
        /// by Destroy, so every access takes m_lock. A regular is only evaluated once both
        /// dictionaries hold it.
        /// </summary>
        private readonly Dictionary<int, double> m_gainValues = new Dictionary<int, double>();
        private readonly Dictionary<int, bool> m_muteStates = new Dictionary<int, bool>();
        /// <summary>
        /// Regulars currently meeting the trigger condition. UpdateTriggeredStatus removes a
        /// regular before it may add it again, so each regular appears at most once.
        /// </summary>
        private readonly List<int> m_triggeredRegulars = new List<int>();

        /// <summary>
        /// When true, Update watches all regulars of the regularity instead of only m_regular.
        /// </summary>
        protected bool m_ignoreRegular;
        /// <summary>
        /// Chooses the function-name suffix: 0 means no suffix and any other index n appends n+1,
        /// so index 1 binds FaderGain2 and FaderMute2.
        /// </summary>
        protected int m_faderIndex;
        /// <summary>
        /// When true, mute readings are still cached but play no part in the trigger decision; only
        /// the gain comparison does.
        /// </summary>
        protected bool m_ignoreMute;

        /// <summary>
        /// Gain threshold and direction. Above means triggered at gain &gt;= threshold, otherwise
        /// at gain &lt; threshold. OnGainPrepareChanged may clamp the threshold into the control's
        /// travel range.
        /// </summary>
        private double m_triggerGainValue;
        private bool m_triggerGainAbove;
        private readonly object m_lock = new object();

        public FaderEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource parentTraceSource)
            : base(eventRoutingId, parentRoutingId, parentTraceSource)
        {
        }

        /// <summary>
        /// Only stores the threshold and direction; no controls are created here, since Update is
        /// what builds them.
        /// </summary>
        public FaderEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource parentTraceSource,
            double triggerGainValue, bool triggerGainAbove) : this(eventRoutingId, parentRoutingId, parentTraceSource)
        {
            this.m_triggerGainValue = triggerGainValue;
            this.m_triggerGainAbove = triggerGainAbove;
        }

        protected override string DebugTracableTypeName
        {
            get { return "FaderEventSourceHost"; }
        }

        /// <summary>
        /// Reads Unknown after an Update that could bind nothing, even if a different regularity
        /// was configured.
        /// </summary>
        public AssignerRegularity Regularity
        {
            get { return this.m_regularity; }
        }

        public int Regular {
            get { return this.m_regular; }
        }

        /// <summary>
        /// Returns the InUse flag of the path found for the given regular, and false when there is
        /// no path. The Unknown check reads the field m_regularity, not the argument, so an
        /// unconfigured host gets a null path and false for any input. A failed lookup is traced as
        /// an error and also yields false.
        /// </summary>
        private bool IsPathInUse(AssignerRegularity regularity, int regular, out IEventManagerAccessiblePath path)
        {
            if (this.m_regularity == AssignerRegularity.Unknown)
            {
                path = null;
            }
            else
            {
                path = Singleton<EventManager>.Instance.PathAccessor.GetPath(regularity, regular);
                if (path == null)
                {
                    base.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "Failed to find Path for {0} {1}", regularity, regular);
                }
            }
            return path?.InUse ?? false;
        }

        /// <summary>
        /// Hooked on each path that received controls in Update. Only a path that has dropped out
        /// of use leads to UpdateIfAllowed and a request for the EventManager to refresh the
        /// selected module of this routing pair.
        /// </summary>
        private void OnPathInUseChanged(object sender, EventArgs e)
        {
            IEventManagerAccessiblePath accessiblePath = sender as IEventManagerAccessiblePath;
            if (accessiblePath != null)
            {
                if (!IsPathInUse(accessiblePath.RegularAndRegularity.Regularity, accessiblePath.RegularAndRegularity.Regular, out IEventManagerAccessiblePath path))
                {
                    this.UpdateIfAllowed();
                    Singleton<EventManager>.Instance.RequestUpdateSelectedModule(this.m_eventRoutingId, this.m_parentRoutingId);
                }
            }
        }

        protected override void Update()
        {
            // Destroy runs first and unhooks and releases every control from the previous pass.
            // Without it, the Add calls below would throw on regulars already present and old
            // handlers would keep firing.
            this.Destroy();
            base.Update();
            // With m_ignoreRegular false, only m_regular is considered; otherwise every regular of
            // the regularity is considered.
            IEnumerable<int> regulars = !m_ignoreRegular ? new[]{this.m_regular} : AssignerRegularityHelper.AllRegulars(this.m_regularity);
            foreach (int regular in regulars)
            {
                // A control pair is built only for a known regularity, a regular at or above the
                // regularity's minimum, and a path currently in use. IsPathInUse runs first and
                // supplies path, which is non-null whenever it returns true.
                if (IsPathInUse(this.m_regularity, regular, out IEventManagerAccessiblePath path) && this.m_regularity != AssignerRegularity.Unknown && regular >= AssignerRegularityHelper.Min(this.m_regularity))
                {
                    string gainFunctionName = "FaderGain";
                    string gainSuffix;
                    // Index 0 uses the bare name; any other index appends index+1, so index 2
                    // gives FaderGain3. The mute name below follows the same rule.
                    switch (m_faderIndex)
                    {
                        default:
                            gainSuffix = (m_faderIndex + 1).ToString() ?? "";
                            break;
                        case 0:
                            gainSuffix = "";
                            break;
                    }
                    FunctionId gainFunctionId = new FunctionId(gainFunctionName + gainSuffix, this.m_regularity, regular, 0);
                    // The control id always uses AssignerRegularity.Fader and this host's routing
                    // ids, whatever m_regularity is.
                    EventAssignerControl gainControl = new EventAssignerControl(new ControlId(GainControlPrefix + regular, AssignerRegularity.Fader, m_eventRoutingId, m_parentRoutingId));
                    this.m_gainControls.Add(regular, gainControl);
                    // The handlers are attached before AssignById, so any notification the
                    // assignment raises already reaches them.
                    gainControl.PrepareChanged += OnGainPrepareChanged;
                    gainControl.DisplayChanged += OnGainDisplayChanged;
                    Assigner.TheAssigner.AssignById(gainControl, gainFunctionId, AssignerFunctionLocation.Automation);
                    string muteFunctionName = "FaderMute";
                    string muteSuffix;
                    switch (m_faderIndex)
                    {
                        default:
                            muteSuffix = (m_faderIndex + 1).ToString() ?? "";
                            break;
                        case 0:
                            muteSuffix = "";
                            break;
                    }
                    FunctionId functionId = new FunctionId(muteFunctionName + muteSuffix, this.m_regularity, regular, 0);
                    EventAssignerControl eventAssignerControl = new EventAssignerControl(new ControlId(MuteControlPrefix + regular, AssignerRegularity.Fader, m_eventRoutingId, m_parentRoutingId));
                    this.m_muteControls.Add(regular, eventAssignerControl);
                    eventAssignerControl.DisplayChanged += OnMuteDisplayChanged;
                    Assigner.TheAssigner.AssignById(eventAssignerControl, functionId, AssignerFunctionLocation.Automation);
                    // The path event is hooked once per built regular. Destroy later unhooks these
                    // by walking the gain-control keys.
                    path.InUseChanged += OnPathInUseChanged;
                }
            }
            // When nothing could be bound, the configuration falls back to Unknown and regular 0.
            // Later IsPathInUse calls then return false until SetPath sets a new path.
            if (this.m_gainControls.Count == 0 && this.m_muteControls.Count == 0)
            {
                this.m_regularity = AssignerRegularity.Unknown;
                this.m_regular = 0;
            }
        }

        public override void Destroy()
        {
            // The path of the configured regular is unhooked, and so is the path of every regular
            // that has controls, since each of those paths had its event hooked.
            IEventManagerAccessiblePath eventManagerAccessiblePath = Singleton<EventManager>.Instance.PathAccessor.GetPath(this.m_regularity, this.m_regular);
            if (eventManagerAccessiblePath != null)
            {
                eventManagerAccessiblePath.InUseChanged -= this.OnPathInUseChanged;
            }
            foreach (int hookedRegular in this.m_gainControls.Keys)
            {
                IEventManagerAccessiblePath hookedPath = Singleton<EventManager>.Instance.PathAccessor.GetPath(this.m_regularity, hookedRegular);
                if (hookedPath != null)
                {
                    hookedPath.InUseChanged -= this.OnPathInUseChanged;
                }
            }
            foreach (EventAssignerControl eventAssignerControl in this.m_gainControls.Values)
            {
                eventAssignerControl.DisplayChanged -= this.OnGainDisplayChanged;
                eventAssignerControl.PrepareChanged -= this.OnGainPrepareChanged;
                eventAssignerControl.PrepareForDestroy();
            }
            this.m_gainControls.Clear();
            foreach (EventAssignerControl eventAssignerControl2 in this.m_muteControls.Values)
            {
                eventAssignerControl2.DisplayChanged -= this.OnMuteDisplayChanged;
                eventAssignerControl2.PrepareForDestroy();
            }
            this.m_muteControls.Clear();
            // The readings are cleared under the same lock the display handlers write with. The
            // status itself is not recalculated here.
            lock (this.m_lock)
            {
                this.m_triggeredRegulars.Clear();
                this.m_gainValues.Clear();
                this.m_muteStates.Clear();
            }
            base.Destroy();
        }

        /// <summary>
        /// Finds the sender's regular by scanning m_gainControls; a sender that is not in the map
        /// yields 0 from FirstOrDefault. Only the control of the configured m_regular clamps the
        /// threshold into [TravelMin, TravelMax]: a range of -90..10 turns a threshold of -100 into
        /// -90 and leaves -50 unchanged. With m_ignoreRegular set, the other regulars' ranges play
        /// no part.
        /// </summary>
        private void OnGainPrepareChanged(object sender, PrepareEventArgs e)
        {
            EventAssignerControl control = sender as EventAssignerControl;
            int regular = (from d in this.m_gainControls
                           where d.Value.Equals(control)
                           select d.Key).FirstOrDefault<int>();
            RealPrepareEventArgs realPrepareEventArgs = e as RealPrepareEventArgs;
            if (control != null && realPrepareEventArgs != null && regular == this.m_regular)
            {
                this.m_triggerGainValue = Math.Min(realPrepareEventArgs.TravelMax, Math.Max(realPrepareEventArgs.TravelMin, this.m_triggerGainValue));
            }
        }

        /// <summary>
        /// Caches the effective gain for the sender's regular, then re-evaluates that regular. This
        /// happens even when the args are not real-valued, in which case the earlier cached gain is
        /// used.
        /// </summary>
        private void OnGainDisplayChanged(object sender, ValueEventArgs e)
        {
            EventAssignerControl control = sender as EventAssignerControl;
            int regular = (from d in this.m_gainControls
                           where d.Value.Equals(control)
                           select d.Key).FirstOrDefault<int>();
            DisplayRealValueEventArgs displayRealValueEventArgs = e as DisplayRealValueEventArgs;
            if (displayRealValueEventArgs != null && control != null)
            {
                object obj = this.m_lock;
                lock (obj)
                {
                    // Overwrites any earlier reading for this regular.
                    this.m_gainValues[regular] = displayRealValueEventArgs.EffectiveValue;
                }
            }
            this.UpdateTriggeredStatus(regular);
        }

        /// <summary>
        /// A switch reporting Forth or Back, or an LED reporting On, counts as muted. Any other
        /// value or argument type stores false. The regular is re-evaluated whether or not anything
        /// was stored.
        /// </summary>
        private void OnMuteDisplayChanged(object sender, ValueEventArgs e)
        {
            EventAssignerControl control = sender as EventAssignerControl;
            int regular = (from d in this.m_muteControls
                           where d.Value.Equals(control)
                           select d.Key).FirstOrDefault<int>();
            SwitchValueEventArgs switchValueEventArgs = e as SwitchValueEventArgs;
            LedValueEventArgs ledValueEventArgs = e as LedValueEventArgs;
            bool flag = false;
            if (switchValueEventArgs != null)
            {
                if (switchValueEventArgs.SwitchValue == SwitchEventType.Forth || switchValueEventArgs.SwitchValue == SwitchEventType.Back)
                {
                    flag = true;
                }
            } else if (ledValueEventArgs != null && ledValueEventArgs.LedStatus == LedStatus.On)
            {
                flag = true;
            }
            if (control != null)
            {
                object obj = this.m_lock;
                lock (obj)
                {
                    this.m_muteStates[regular] = flag;
                }
            }
            this.UpdateTriggeredStatus(regular);
        }

        /// <summary>
        /// Recomputes one regular's entry, then publishes whether any regular is triggered. Nothing
        /// is added until both a gain and a mute reading exist. When mute counts and is set, the
        /// regular triggers only in the below direction and the gain is not read, so a muted fader
        /// trips a below trigger and never an above trigger. Otherwise gain decides: with threshold
        /// -50 and above, -40 and -50 trigger while -60 does not.
        /// </summary>
        private void UpdateTriggeredStatus(int regular)
        {
            bool triggered = false;
            object obj = this.m_lock;
            lock (obj)
            {
                this.m_triggeredRegulars.Remove(regular);
                if (this.m_gainValues.ContainsKey(regular) && this.m_muteStates.ContainsKey(regular))
                {
                    double num = this.m_gainValues[regular];
                    bool flag = this.m_muteStates[regular];
                    if (!this.m_ignoreMute && flag)
                    {
                        if (!this.m_ignoreMute && !this.m_triggerGainAbove)
                        {
                            this.m_triggeredRegulars.Add(regular);
                        }
                    } else if (this.m_triggerGainAbove ? (num >= this.m_triggerGainValue) : (num < this.m_triggerGainValue))
                    {
                        this.m_triggeredRegulars.Add(regular);
                    }
                }
                triggered = (this.m_triggeredRegulars.Count > 0);
            }
            // SetCurrentStatus is called outside the lock, using the result captured inside it.
            base.SetCurrentStatus(triggered ? BoolValueEventArgs.True : BoolValueEventArgs.False);
        }

        /// <summary>
        /// Stores threshold, direction and path, then calls UpdateIfAllowed. The callers shown set
        /// the fader index and ignore flags first, so those values are in place before this runs.
        /// </summary>
        protected void SetPath(AssignerRegularity regularity, int regular, double triggerGainValue, bool triggerGainAbove)
        {
            this.m_triggerGainValue = triggerGainValue;
            this.m_triggerGainAbove = triggerGainAbove;
            this.m_regular = regular;
            this.m_regularity = regularity;
            this.UpdateIfAllowed();
        }

        /// <summary>
        /// Base state is restored first. The fader fields are applied only when the memento is the
        /// fader type; otherwise this host keeps its current settings.
        /// </summary>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            FaderEventSourceHostMemento faderEventSourceHostMemento = memento as FaderEventSourceHostMemento;
            if (faderEventSourceHostMemento != null)
            {
                this.m_faderIndex = faderEventSourceHostMemento.FaderIndex;
                this.m_ignoreMute = faderEventSourceHostMemento.IgnoreMute;
                this.m_ignoreRegular = faderEventSourceHostMemento.IgnoreRegular;
                this.SetPath(faderEventSourceHostMemento.Regularity, faderEventSourceHostMemento.Regular, faderEventSourceHostMemento.TriggerGainValue, faderEventSourceHostMemento.TriggerGainAbove);
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            FaderEventSourceSettingsValueEventArgs faderEventSourceSettingsValueEventArgs = args as FaderEventSourceSettingsValueEventArgs;
            if (faderEventSourceSettingsValueEventArgs != null)
            {
                this.m_faderIndex = faderEventSourceSettingsValueEventArgs.FaderIndex;
                this.m_ignoreMute = faderEventSourceSettingsValueEventArgs.IgnoreMute;
                this.m_ignoreRegular = faderEventSourceSettingsValueEventArgs.IgnoreRegular;
                this.SetPath(faderEventSourceSettingsValueEventArgs.Regularity, faderEventSourceSettingsValueEventArgs.Regular, faderEventSourceSettingsValueEventArgs.TriggerGainValue, faderEventSourceSettingsValueEventArgs.TriggerGainAbove);
            }
        }

        /// <summary>
        /// Saves the threshold as it stands now, which includes any clamping done by
        /// OnGainPrepareChanged rather than the value first configured.
        /// </summary>
        public override EventModuleHostMemento CreateMemento()
        {
            return new FaderEventSourceHostMemento(this.m_eventRoutingId, this.m_parentRoutingId, this.m_regularity, this.m_regular, this.m_ignoreRegular, this.m_faderIndex, this.m_ignoreMute, this.m_triggerGainValue, this.m_triggerGainAbove, this.SourceStatusIsIgnored);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FaderEventSourceSettingsValueEventArgs(this.m_eventRoutingId, this.m_parentRoutingId, this.IsEnabled, this.CurrentStatusBool, this.m_regularity, this.m_regular, this.m_ignoreRegular, this.m_faderIndex, this.m_ignoreMute, this.m_triggerGainValue, this.m_triggerGainAbove, this.SourceStatusIsIgnored);
        }

        /// <summary>
        /// Serialized with protobuf-net. Each ProtoMember number is that field's wire tag, so the
        /// existing numbers must stay fixed for stored mementos to read back.
        /// </summary>
        [ProtoBuf.ProtoContract]
        public class FaderEventSourceHostMemento : EventSourceHostMemento
        {
            [ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity m_regularity;
            [ProtoBuf.ProtoMember(2)]
            private readonly int m_regular;
            [ProtoBuf.ProtoMember(3)]
            private readonly bool m_ignoreRegular;
            [ProtoBuf.ProtoMember(4)]
            private readonly int m_faderIndex;
            [ProtoBuf.ProtoMember(5)]
            private readonly bool m_ignoreMute;
            [ProtoBuf.ProtoMember(6)]
            private readonly double m_triggerGainValue;
            [ProtoBuf.ProtoMember(7)]
            private readonly bool m_triggerGainAbove;

            /// <summary>
            /// Parameterless constructor for the serializer; the fields keep their defaults until
            /// deserialization fills them.
            /// </summary>
            public FaderEventSourceHostMemento()
            {
            }

            public FaderEventSourceHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular,
                bool ignoreRegular, int faderIndex, bool ignoreMute, double triggerGainValue, bool triggerGainAbove, bool sourceStatusIsIgnored)
                : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, false)
            {
                this.m_regularity = regularity;
                this.m_regular = regular;
                this.m_ignoreRegular = ignoreRegular;
                this.m_faderIndex = faderIndex;
                this.m_ignoreMute = ignoreMute;
                this.m_triggerGainValue = triggerGainValue;
                this.m_triggerGainAbove = triggerGainAbove;
            }

            public AssignerRegularity Regularity
            {
                get { return this.m_regularity; }
            }

            public int Regular
            {
                get { return this.m_regular; }
            }

            public bool IgnoreRegular
            {
                get { return this.m_ignoreRegular; }
            }

            public int FaderIndex
            {
                get { return this.m_faderIndex; }
            }

            public bool IgnoreMute
            {
                get { return this.m_ignoreMute; }
            }

            public double TriggerGainValue
            {
                get { return this.m_triggerGainValue; }
            }

            public bool TriggerGainAbove
            {
                get { return this.m_triggerGainAbove; }
            }
        }
    }
    #endregion // Fader

    #region Fader Start
    /// <summary>
    /// A fader host with a fixed threshold of -50.0. The Starting action triggers when gain reaches
    /// or exceeds it. Any other action triggers when gain falls below it, or when the fader is
    /// muted and mute is not ignored.
    /// </summary>
    internal class FaderStartEventSourceHost : FaderEventSourceHost
    {
        protected FaderStartAction m_triggerAction;

        public FaderStartEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource parentTraceSource, FaderStartAction triggerAction)
            : base(eventRoutingId, parentRoutingId, parentTraceSource, -50.0, triggerAction == FaderStartAction.Starting)
        {
            this.m_triggerAction = triggerAction;
        }

        protected override string DebugTracableTypeName
        {
            get { return "FaderStartEventSourceHost"; }
        }

        /// <summary>
        /// Does nothing when neither regularity nor regular changes, which skips SetPath and its
        /// update. Any real change also resets the threshold to -50.0 and the direction to match
        /// the action.
        /// </summary>
        public void SetPath(AssignerRegularity regularity, int regular)
        {
            if (this.m_regularity != regularity || this.m_regular != regular)
            {
                this.SetPath(regularity, regular, -50.0, this.m_triggerAction == FaderStartAction.Starting);
            }
        }

        /// <summary>
        /// The base override acts only on a FaderEventSourceHostMemento, which this memento type
        /// does not derive from, so the fader fields are applied here. IgnoreRegular is not in this
        /// memento, so m_ignoreRegular keeps its current value.
        /// </summary>
        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            FaderStartEventSourceHostMemento faderStartEventSourceHostMemento = memento as FaderStartEventSourceHostMemento;
            if (faderStartEventSourceHostMemento != null)
            {
                this.m_faderIndex = faderStartEventSourceHostMemento.FaderIndex;
                this.m_ignoreMute = faderStartEventSourceHostMemento.IgnoreMute;
                this.SetPath(faderStartEventSourceHostMemento.Regularity, faderStartEventSourceHostMemento.Regular, -50.0, this.m_triggerAction == FaderStartAction.Starting);
            }
        }

        /// <summary>
        /// The threshold and direction are never taken from the args; they are always reset to
        /// -50.0 and the direction the action gives.
        /// </summary>
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            FaderStartEventSourceSettingsValueEventArgs faderStartEventSourceSettingsValueEventArgs = args as FaderStartEventSourceSettingsValueEventArgs;
            if (faderStartEventSourceSettingsValueEventArgs != null)
            {
                this.m_faderIndex = faderStartEventSourceSettingsValueEventArgs.FaderIndex;
                this.m_ignoreMute = faderStartEventSourceSettingsValueEventArgs.IgnoreMute;
                this.SetPath(faderStartEventSourceSettingsValueEventArgs.Regularity, faderStartEventSourceSettingsValueEventArgs.Regular, -50.0, this.m_triggerAction == FaderStartAction.Starting);
            }
        }

        /// <summary>
        /// The threshold and direction are not saved, because both follow from the action passed to
        /// the constructor.
        /// </summary>
        public override EventModuleHostMemento CreateMemento()
        {
            return new FaderStartEventSourceHostMemento(this.m_eventRoutingId, this.m_parentRoutingId, this.m_regularity, this.m_regular, this.m_faderIndex, this.m_ignoreMute, this.SourceStatusIsIgnored);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FaderStartEventSourceSettingsValueEventArgs(this.m_eventRoutingId, this.m_parentRoutingId, this.IsEnabled, this.CurrentStatusBool, this.m_regularity, this.m_regular, this.m_faderIndex, this.m_ignoreMute, this.SourceStatusIsIgnored);
        }

        /// <summary>
        /// A duplicate gets Unknown regularity, regular 0 and fader index 0, so it starts unbound
        /// and builds no controls until a path is set. The enabled, status and mute settings carry
        /// over.
        /// </summary>
        public override EventModuleSettingsValueEventArgs CollateEventArgsForDuplication()
        {
            return new FaderStartEventSourceSettingsValueEventArgs(this.m_eventRoutingId, this.m_parentRoutingId, this.IsEnabled, this.CurrentStatusBool, AssignerRegularity.Unknown, 0, 0, this.m_ignoreMute, this.SourceStatusIsIgnored);
        }

        [ProtoBuf.ProtoContract]
        public class FaderStartEventSourceHostMemento : EventSourceHostMemento
        {
            [ProtoBuf.ProtoMember(1)]
            private readonly AssignerRegularity m_regularity;
            [ProtoBuf.ProtoMember(2)]
            private readonly int m_regular;
            [ProtoBuf.ProtoMember(3)]
            private readonly int m_faderIndex;
            [ProtoBuf.ProtoMember(4)]
            private readonly bool m_ignoreMute;

            public FaderStartEventSourceHostMemento()
            {
            }

            public FaderStartEventSourceHostMemento(int eventRoutingId, int parentRoutingId, AssignerRegularity regularity, int regular,
                int faderIndex, bool ignoreMute, bool sourceStatusIsIgnored)
                : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, false)
            {
                this.m_regularity = regularity;
                this.m_regular = regular;
                this.m_faderIndex = faderIndex;
                this.m_ignoreMute = ignoreMute;
            }

            public AssignerRegularity Regularity
            {
                get { return this.m_regularity; }
            }

            public int Regular
            {
                get { return this.m_regular; }
            }

            public int FaderIndex
            {
                get { return this.m_faderIndex; }
            }

            public bool IgnoreMute
            {
                get { return this.m_ignoreMute; }
            }
        }
    }
    #endregion // Fader Start

    #region Program Event Manager Action
    /// <summary>
    /// Forwards the name, path, index and manager to the base function unchanged, adding only a
    /// fixed DisplayAs value.
    /// </summary>
    internal class EventManagerAction: EventManagerAssignerFunction
    {
        public EventManagerAction(string name, AssignerRegularity regularity, int regular, int index, EventManager eventManager)
            : base(name, regularity, regular, index, (DisplayAs)77, eventManager)
        {

        }
    }
    #endregion //Program

    #region Console

    /// <summary>
    /// The constructor adds a Cmd to the parent level, bound to CommandDelegate, so the derived
    /// override runs when the command is invoked. The Cmd's delegate holds the instance, so callers
    /// need keep no reference to it.
    /// </summary>
    abstract internal class EventManagerConsoleCommand
    {
        protected readonly int m_eventId;

        protected EventManagerConsoleCommand(CmdLevel parent, int eventId, string name, string help, params Argument[] args)
        {
            m_eventId = eventId;
            parent.AddCmd(new Cmd(name, help, new CmdArgsDelegate(CommandDelegate), args));
        }

        abstract protected void CommandDelegate(UserArgumentValues userArgs);
    }

    /// <summary>
    /// Registers its command in the same way as EventManagerConsoleCommand, and also keeps a
    /// dialect value for the override to use.
    /// </summary>
    abstract internal class EventManagerDialectConsoleCommand
    {
        protected readonly int m_eventId;
        protected readonly int m_dialect;
        protected EventManagerDialectConsoleCommand(CmdLevel parent, int eventId, int dialect, string name, string help, params Argument[] args)
        {
            m_eventId = eventId;
            m_dialect = dialect;
            parent.AddCmd(new Cmd(name, help, new CmdArgsDelegate(CommandDelegate), args));
        }

        abstract protected void CommandDelegate(UserArgumentValues userArgs);
    }

    internal class ConsoleMenu_EventManagerCommands_DeleteEvent : EventManagerConsoleCommand
    {
        private const string DeleteEventName = "DELeteevent";
        private const string DeleteEventHelp = "Delete Event from the EventManager.";
        internal ConsoleMenu_EventManagerCommands_DeleteEvent(CmdLevel parent, int eventId)
            : base(parent, eventId, DeleteEventName, DeleteEventHelp)
        {
        }

        /// <summary>
        /// Passes the stored id to UncheckDrive, then prints that id to the console.
        /// </summary>
        protected override void CommandDelegate(UserArgumentValues userArgs)
        {
            Singleton<EventManager>.Instance.UncheckDrive(this.m_eventId);
            Console.WriteLine("Event {0} deleted.", this.m_eventId);
        }
    }

    internal class ConsoleMenu_EventManagerCommands_EventManagerAction : CmdLevel
    {
        private readonly int m_eventId;

        /// <summary>
        /// The level is named after the event id, while each child command is built with the
        /// dialect value, which DisplayEvents passes as the key read from QuoteForm. The child
        /// objects are not stored; DeleteEvent's base constructor, for one, adds its command to
        /// this level.
        /// </summary>
        internal ConsoleMenu_EventManagerCommands_EventManagerAction(int eventId, int dialect)
            : base($"E{eventId}", $"Commands for Event {eventId} ({dialect})")
        {
            this.m_eventId = dialect;

            new ConsoleMenu_EventManagerCommands_GateCommand(this, dialect);
            new ConsoleMenu_EventManagerCommands_DeleteEvent(this, dialect);
            new ConsoleMenu_EventManagerCommands_ChangeAssignment(this, dialect);
            new ConsoleMenu_EventManagerCommands_RetrieveEvent(this, dialect);
            new ConsoleMenu_EventManagerCommands_DuplicateEvent(this, dialect);
        }
    }

    internal class ConsoleMenu_EventManagerCommands: CmdLevel
    {
        public const string cRefreshName = "Refresh";
        private List<CmdLevel> m_dynamicElements = new List<CmdLevel>();

        /// <summary>
        /// The fixed commands are added once here. Refresh rebuilds the per-event levels on demand
        /// through DisplayEvents.
        /// </summary>
        internal ConsoleMenu_EventManagerCommands(string sRegular, string tRegular)
            : base(sRegular, tRegular)
        {
            this.AddCmd(new ConsoleMenu_EventManagerCommands_ShowModules().DeployDeployment());
            this.AddCmd(new ConsoleMenu_EventManagerCommands_ShowTree().ConnectDevice());
            this.AddCmd(new Cmd(cRefreshName, "Refresh commands at this level", new CmdDelegate(this.DisplayEvents)));
        }

        /// <summary>
        /// Removes the levels added by the previous refresh before adding new ones, so repeated
        /// Refresh calls do not pile up duplicates. A key from QuoteForm gets a level only when
        /// ShowBookmark returns a value; that value becomes the level's event id and the key
        /// becomes its dialect.
        /// </summary>
        private void DisplayEvents()
        {
            // clear the old
            m_dynamicElements.ForEach(RemoveCelement);

            this.m_dynamicElements.Clear();
            foreach (int key in Singleton<EventManager>.Instance.QuoteForm)
            {
                int? num = Singleton<EventManager>.Instance.ShowBookmark(key);

                if (num.HasValue)
                {
                    ConsoleMenu_EventManagerCommands_EventManagerAction consoleMenu_EventManagerCommands_EventManagerAction = new ConsoleMenu_EventManagerCommands_EventManagerAction(num.Value, key);
                    this.AddCmd(consoleMenu_EventManagerCommands_EventManagerAction);
                    this.m_dynamicElements.Add(consoleMenu_EventManagerCommands_EventManagerAction);
                }
            }
        }

        /// <summary>
        /// Adapts RemoveCmd to the Action&lt;CmdLevel&gt; that List.ForEach takes.
        /// </summary>
        private void RemoveCelement(CmdLevel level)
        {
            RemoveCmd(level);
        }
    }
    #endregion // Console
}
#endregion //IO Action Behaviours
