/*
 * Derives an event source's boolean status from the LED displays of assigner controls bound to a
 * network function. Update clears earlier controls through Destroy. When a function with a
 * regularity and a known location is configured, it creates one EventAssignerControl per regular,
 * assigns it to that function and listens to its DisplayChanged. OnDisplayChanged tracks the ids
 * of controls whose LED is lit, and the status is on while any is lit. Both configuration paths
 * store the function, a display name and a flag choosing all regulars or one, then call
 * UpdateIfAllowed; the nested memento flattens the function id for protobuf.
 */
namespace EventManagement
{
    using System;
    using System.Collections.Generic;

    using ProtoBuf;
    using PRIRORA.AssignerLib;
    using PRIRORA.EventManagement;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.Severity;

    /// <summary>
    /// Provides methods for building and destroying event listening to state changes 
    /// on a <see cref="AssignableControl"/>.
    /// </summary>
    internal class ServerStreamPaneEditor : EventSourceHost
    {
        /// <summary>
        /// Used as the debug type name and also as the prefix of each control id, followed by the
        /// regular number.
        /// </summary>
        private const string TypeName = "FunctionEventSourceHost";

        /// <summary>
        /// Function to follow; when it is null, Update creates no controls.
        /// </summary>
        protected NetworkFunctionId nodeCollection;

        /// <summary>
        /// Display name; here it is only stored and round-tripped through the memento and settings
        /// args.
        /// </summary>
        protected string firstMessage;

        /// <summary>
        /// Controls created by the last Update. They stay here until Destroy unsubscribes them and
        /// prepares them for destruction.
        /// </summary>
        protected List<EventAssignerControl> captionList = new List<EventAssignerControl>();

        /// <summary>
        /// Ids of the controls currently reporting a lit LED; a non-zero count means the status is
        /// on.
        /// </summary>
        protected List<ControlId> windowCollection = new List<ControlId>();

        /// <summary>
        /// When true, Update watches every regular of the function's regularity instead of only the
        /// configured one.
        /// </summary>
        protected bool queryEnabled;

        /// <summary>
        /// Guards both lists so that display callbacks cannot interleave with Update or Destroy
        /// rebuilding them.
        /// </summary>
        private object syncRoot = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ServerStreamPaneEditor"/> class.
        /// </summary>
        /// <param name="eventRoutingId">
        /// The routing id of the event source.
        /// </param>
        /// <param name="parentRoutingId">
        /// The routing id of the parent event.
        /// </param>
        /// <param name="traceSource">
        /// The instance to use for tracing.
        /// </param>
        public ServerStreamPaneEditor(int eventRoutingId,
                                      int parentRoutingId,
                                      SeverityTraceSource traceSource)
            : base(eventRoutingId, parentRoutingId, traceSource)
        {
        }

        /// <inheritdoc/>
        protected override string DebugTracableTypeName => TypeName;

        /// <inheritdoc/>
        protected override void Update()
        {
            // Destroy empties both lists first, so the new controls start with no lit ids.
            this.Destroy();
            base.Update();

            lock (this.syncRoot)
            {
                if (this.nodeCollection != null
                    && this.nodeCollection.Regularity != AssignerRegularity.None
                    && this.nodeCollection.Location != AssignerFunctionLocation.Unknown)
                {
                    // if we're only using one regular then create the controls
                    int currentRegular = this.nodeCollection.Regular;
                    // Example: with queryEnabled false and regular 2, one control is made for the
                    // function exactly as configured. With it true, one control is made per
                    // regular from AllRegulars, each assigned to a copy of the function id
                    // carrying that regular.
                    IEnumerable<int> regulars = this.queryEnabled
                                                     ? AssignerRegularityHelper.AllRegulars(
                                                         this.nodeCollection.Regularity)
                                                     : new[] { currentRegular };

                    foreach (var regular in regulars)
                    {
                        NetworkFunctionId fn = this.queryEnabled
                                                   ? new NetworkFunctionId(
                                                       this.nodeCollection.Name, 
                                                       this.nodeCollection.Regularity, 
                                                       regular, 
                                                       this.nodeCollection.Index, 
                                                       this.nodeCollection.Location)
                                                   : this.nodeCollection;

                        // Each control gets a Self-regularity id named by the type name plus the
                        // regular and tied to this event's routing ids.
                        var control =
                            new EventAssignerControl(
                                new ControlId(TypeName + regular.ToString(), AssignerRegularity.Self, this.m_eventRoutingId, this.m_parentRoutingId));

                        control.DisplayChanged += this.OnDisplayChanged;
                        Assigner.TheAssigner.AssignById(control, fn, this.nodeCollection.Location);
                        this.captionList.Add(control);
                    }
                }
            }
        }

        public override void Destroy()
        {
            lock (this.syncRoot)
            {
                foreach (EventAssignerControl control in this.captionList)
                {
                    control.DisplayChanged -= this.OnDisplayChanged;
                    // The handler is removed before PrepareForDestroy, so any display change
                    // raised during teardown no longer reaches this source.
                    control.PrepareForDestroy();
                }

                this.windowCollection.Clear();
                this.captionList.Clear();
            }

            base.Destroy();
        }

        private void OnDisplayChanged(object sender,
                                      ValueEventArgs e)
        {
            var led = e as LedValueEventArgs;
            var originCell = sender as AssignableControl;

            // Args that are not LED args, or an LED that is Off, count as off.
            bool on = led != null && led.LedStatus != LedStatus.Off;
            if (originCell != null)
            {
                lock (this.syncRoot)
                {
                    // Removing before adding keeps repeated On notifications from adding an id
                    // twice. Example: with controls A and B lit the count is 2; when A goes off, 1
                    // remains and the status stays on; when B goes off, 0 remains and the status
                    // turns off.
                    this.windowCollection.Remove(originCell.Id);
                    if (on)
                    {
                        this.windowCollection.Add(originCell.Id);
                    }

                    this.SetCurrentStatus(this.windowCollection.Count > 0
                                              ? BoolValueEventArgs.True
                                              : BoolValueEventArgs.False);
                }
            }
            else if (sender is ServerStreamPaneEditor)
            {
                // In the shown code only InvokeTest passes this source as sender. The status is
                // set directly and the lit-id list is left untouched, so the next real display
                // change recomputes from the list.
                this.SetCurrentStatus(on ? BoolValueEventArgs.True : BoolValueEventArgs.False);
            }
        }

        /// <summary>
        /// Sets <see cref="Event.CurrentStatus"/>.
        /// </summary>
        /// <param name="on">
        /// A value indicating if the control should be treated as <see cref="LedStatus.On"/> or <see cref="LedStatus.Off"/>.
        /// </param>
        /// <remarks>
        /// Useful when testing the UI behaviour without feedback from the underlying control.
        /// </remarks>
        public override void InvokeTest(bool on)
        {
            this.OnDisplayChanged(this, 
                        on
                            ? LedValueEventArgs.On
                            : LedValueEventArgs.Off);
        }

        /// <inheritdoc/>
        public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            if (memento is ConditionTablePaneEditor settings)
            {
                this.nodeCollection = settings.DisableTextFile;
                this.firstMessage = settings.AllocateBuilder;
                this.queryEnabled = settings.FormatServer;
                // Unlike the GPI source, applying settings here rebuilds the controls through
                // UpdateIfAllowed.
                this.UpdateIfAllowed();
            }
        }

        /// <inheritdoc/>
        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            if (args is FunctionEventSourceSettingsValueEventArgs settings)
            {
                this.nodeCollection = settings.FunctionId;
                this.firstMessage = settings.DisplayName;
                this.queryEnabled = settings.IgnoreRegular;
                // Settings args take the same path as the memento: the three fields are stored and
                // the controls are rebuilt.
                this.UpdateIfAllowed();
            }
        }

        /// <inheritdoc/>
        public override EventModuleHost.EventModuleHostMemento CreateMemento()
        {
            return
                new ConditionTablePaneEditor(
                    this.m_eventRoutingId, 
                    this.m_parentRoutingId, 
                    this.nodeCollection, 
                    this.firstMessage, 
                    this.queryEnabled, 
                    this.SourceStatusIsIgnored, 
                    this.SourceIsEventTally);
        }

        /// <inheritdoc/>
        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new FunctionEventSourceSettingsValueEventArgs(
                this.m_eventRoutingId,
                this.m_parentRoutingId,
                this.IsEnabled,
                this.CurrentStatusBool,
                this.nodeCollection,
                this.firstMessage,
                this.queryEnabled,
                this.SourceStatusIsIgnored,
                this.SourceIsEventTally);
        }

        /// <summary>
        /// Protobuf record that flattens the function id into members 1 to 5, beside the display
        /// name and the all-regulars flag.
        /// </summary>
        [ProtoContract]
        public class ConditionTablePaneEditor : EventSourceHostMemento
        {
            [ProtoMember(1)]
            private readonly string name;

            [ProtoMember(2)]
            private readonly AssignerRegularity regularity;

            [ProtoMember(3)]
            private readonly int regular;

            [ProtoMember(4)]
            private readonly int index;

            [ProtoMember(5)]
            private readonly AssignerFunctionLocation location;

            [ProtoMember(6)]
            private readonly string displayName;

            [ProtoMember(7)]
            private readonly bool ignoreRegular;

            public ConditionTablePaneEditor()
            {
            }

            public ConditionTablePaneEditor(int eventRoutingId,
                                            int parentRoutingId,
                                            NetworkFunctionId functionId,
                                            string displayName,
                                            bool ignoreRegular,
                                            bool sourceStatusIsIgnored,
                                            bool sourceIsEventTally)
                : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, sourceIsEventTally, false)
            {
                // A null function id is stored as a null name with defaults: None regularity, 0
                // regular and index, and Unknown location.
                this.name = functionId?.Name;
                this.regularity = functionId?.Regularity ?? AssignerRegularity.None;
                this.regular = functionId?.Regular ?? 0;
                this.index = functionId?.Index ?? 0;
                this.location = functionId?.Location ?? AssignerFunctionLocation.Unknown;
                this.displayName = displayName;
                this.ignoreRegular = ignoreRegular;
            }

            /// <summary>
            /// A null name gives back null, so an unset function round-trips as null; otherwise a
            /// new id is built from the five stored parts.
            /// </summary>
            public NetworkFunctionId DisableTextFile
                => this.name == null
                       ? null
                       : new NetworkFunctionId(this.name, this.regularity, this.regular, this.index,
                                               this.location);

            public string AllocateBuilder => this.displayName;

            public bool FormatServer => this.ignoreRegular;
        }
    }
}
