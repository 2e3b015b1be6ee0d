/*
 * Makes a user key, published through the EventManager as an assigner function, drive the on/off
 * status of an event source. The host attaches to its owning event so that the key shows the
 * event's name as its legend and its LED follows the event's tally; when SwitchFollowsEventTally
 * is set, the status follows the tally too. Key switch events are mapped to a status by the
 * configured action: Press, Toggle or Release. Attaching can happen before or after Build, because
 * an owner passed during configuration is remembered and its handlers are wired once Build has
 * published the key.
 */
namespace EventManagement
{
    using ProtoBuf;
    using PRIRORA.AssignerLib;
    using PRIRORA.CmdInterp;
    using PRIRORA.EventManagement;
    using PRIRORA.EventManagement.EventModuleHost;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;
    using System;
    using System.Diagnostics;

    internal class UserKeyEventSourceHost : EventSourceHost
    {
        /// <summary>
        /// Selects the rule OnTriggered applies; it defaults to Press until configuration sets it.
        /// </summary>
        private UserKeyAction action;
        private EventTriggerAssignerFunction assignerFunction;
        private Event ownerEvent;
        /// <summary>
        /// Stopwatch ticks of the last event that took OnTriggered's final branch; it is zero
        /// before any such event, which makes the first non-hold event count as a long press.
        /// </summary>
        private long lastPressTimestamp;
        /// <summary>
        /// Status recorded by that same final branch, which the Toggle and Release branches invert.
        /// </summary>
        private bool statusBeforePress;

        public UserKeyEventSourceHost(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource) : base(eventRoutingId, parentRoutingId, traceSource)
        {
            action = UserKeyAction.Press;
        }

        protected override string DebugTracableTypeName => "UserKeyEventSourceHost";

        /// <summary>
        /// Does nothing when already attached to this owner, which is why Build clears ownerEvent
        /// before re-attaching the same event. Handlers and key validity are only set when the key
        /// is already published; otherwise the owner is just recorded.
        /// </summary>
        private void AttachToEvent(Event owner)
        {
            if (ownerEvent != owner)
            {
                PriroraAssert.Assert(ownerEvent == null, "UserKeyEventSource attaching to new event, but already attached to a different event");
                ownerEvent = owner;
                if (assignerFunction != null && ownerEvent != null)
                {
                    ownerEvent.NameChanged += OnEventNameChanged;
                    // Sets the legend to the current name straight away instead of waiting for the
                    // first rename.
                    OnEventNameChanged(ownerEvent, null);
                    ownerEvent.EventTallyStateChanged += OnEventTallyStateChanged;
                    assignerFunction.SetInputValidity(InputValidity.Boolean, true);
                    assignerFunction.SetOutputValidity(OutputValidity.Boolean, true);
                    assignerFunction.Triggered += OnTriggered;
                }
            }
        }

        public override void Build()
        {
            base.Build();
            if (assignerFunction == null)
            {
                // Publishing is skipped while a key exists; Destroy clears it so the next Build
                // publishes again.
                assignerFunction = Singleton<EventManager>.Instance.PublishSymbol(this.m_eventRoutingId, EventSourceType.UserKey, 0);
                if (ownerEvent != null)
                {
                    Event storedOwner = ownerEvent;
                    ownerEvent = null;
                    AttachToEvent(storedOwner);
                }
            }
            // With no owner from configuration, the event registered under this host's routing id
            // is looked up and attached if it is found.
            if (ownerEvent == null)
            {
                Event childValue = Singleton<EventManager>.Instance.FindEventByRoutingId(this.m_eventRoutingId);
                if (childValue != null)
                {
                    AttachToEvent(childValue);
                }
            }
        }

        private void OnEventTallyStateChanged(object sender, EventArgs e)
        {
            // Tally notifications that are not BoolValueEventArgs are ignored.
            BoolValueEventArgs argsvalue = e as BoolValueEventArgs;
            if (argsvalue != null)
            {
                assignerFunction?.SendToDisplays(argsvalue.BoolValue ? LedValueEventArgs.On : LedValueEventArgs.Off);
                if (SwitchFollowsEventTally)
                {
                    SetCurrentStatus(argsvalue);
                }
            }
        }

        private void OnEventNameChanged(object sender, EventArgs e)
        {
            if (ownerEvent != null && assignerFunction != null)
            {
                assignerFunction.ReplaceLegends(new string[] { ownerEvent.Name }, true);
            }
        }

        /// <summary>
        /// Withdraws the key's validity and legends and drops both references, so a later Build
        /// starts with a fresh publish and re-attach.
        /// </summary>
        public override void Destroy()
        {
            if (assignerFunction != null)
            {
                assignerFunction.SetOutputValidity(OutputValidity.NotLegal, true);
                assignerFunction.SetInputValidity(InputValidity.NotLegal, true);
                assignerFunction.ResetLegends();
                assignerFunction.Triggered -= OnTriggered;
                assignerFunction = null;
            }
            if (ownerEvent != null)
            {
                ownerEvent.NameChanged -= OnEventNameChanged;
                ownerEvent.EventTallyStateChanged -= OnEventTallyStateChanged;
                ownerEvent = null;
            }
            base.Destroy();
        }

        /// <summary>
        /// Plain SwitchOpen and SwitchClosed are ignored, while hold variants and other switch
        /// values are handled. Press flips the status on each hold event and leaves it unchanged
        /// otherwise. Toggle inverts the recorded status on a non-hold event within
        /// PressHoldDuration of the last recorded one, and Release does so only after that
        /// duration. Any other case records the current status and time, then sets the status true
        /// for a hold event and false otherwise.
        /// </summary>
        private void OnTriggered(object sender, EventArgs e)
        {
            SwitchValueEventArgs argsvalue = e as SwitchValueEventArgs;
            if (argsvalue != null &&
                argsvalue.SwitchValue != SwitchEventType.SwitchOpen &&
                argsvalue.SwitchValue != SwitchEventType.SwitchClosed)
            {
                bool hold = argsvalue.SwitchValue == SwitchEventType.SwitchClosedHold || argsvalue.SwitchValue == SwitchEventType.SwitchOpenHold;
                // PressHoldDuration is in milliseconds and is scaled to Stopwatch ticks; for
                // example, a frequency of 10,000,000 ticks per second and a duration of 500 give a
                // threshold of 5,000,000 ticks.
                bool longPress = !hold && ((double)(Stopwatch.GetTimestamp() - lastPressTimestamp)) > Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration / 1000.0;
                bool on;
                BoolValueEventArgs status = CurrentStatus as BoolValueEventArgs;
                on = status != null && status.BoolValue;

                if (action == UserKeyAction.Press)
                {
                    if (hold)
                    {
                        on = !on;
                    }
                }
                else if (action == UserKeyAction.Toggle && !hold && !longPress)
                {
                    // Example: with the status false, a non-hold event long after the last one
                    // takes the final branch, records false and sets false; a second one within
                    // the duration lands here and sets true.
                    on = !statusBeforePress;
                }
                else if (action == UserKeyAction.Release && !hold && longPress)
                {
                    on = !statusBeforePress;
                }
                else
                {
                    statusBeforePress = on;
                    on = hold;
                    lastPressTimestamp = Stopwatch.GetTimestamp();
                }
                SetCurrentStatus(on ? BoolValueEventArgs.True : BoolValueEventArgs.False);
            }
        }

        public override void InvokeTest(bool on)
        {
            // Only runs once the key is published, and feeds a Press or Release switch event
            // through the same mapping as a real key.
            if (assignerFunction != null)
            {
                OnTriggered(null, on ? SwitchValueEventArgs.Press : SwitchValueEventArgs.Release);
            }
        }

        public override void ConfigureFromMemento(EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            UserKeyEventSourceHostMemento argsvalue = memento as UserKeyEventSourceHostMemento;
            if (argsvalue != null)
            {
                // The owner is attached only when the memento is of this host's own type.
                AttachToEvent(owner);
                action = argsvalue.Action;
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            base.ConfigureFromEventArgs(args, owner);
            UserKeyEventSourceSettingsValueEventArgs argsvalue = args as UserKeyEventSourceSettingsValueEventArgs;
            if (argsvalue != null)
            {
                AttachToEvent(owner);
                action = argsvalue.Action;
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new UserKeyEventSourceHostMemento(m_eventRoutingId, m_parentRoutingId, action, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new UserKeyEventSourceSettingsValueEventArgs(m_eventRoutingId, m_parentRoutingId, IsEnabled, CurrentStatusBool,
                action, SourceStatusIsIgnored, SwitchFollowsEventTally);
        }

        [ProtoContract]
        public class UserKeyEventSourceHostMemento : EventSourceHostMemento
        {
            /// <summary>
            /// Protobuf field 1; the other flags travel in the base memento.
            /// </summary>
            [ProtoMember(1)]
            private readonly UserKeyAction action;

            /// <summary>
            /// Parameterless constructor used by protobuf-net when deserializing.
            /// </summary>
            public UserKeyEventSourceHostMemento()
            { }

            /// <summary>
            /// The fourth base argument is fixed to false, while switchFollowsEventTally fills the
            /// fifth.
            /// </summary>
            public UserKeyEventSourceHostMemento(int eventRoutingId, int parentRoutingId, UserKeyAction action, bool sourceStatusIsIgnored, bool switchFollowsEventTally) : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, false, switchFollowsEventTally)
            {
                this.action = action;
            }

            public UserKeyAction Action => action;
        }
    }
}
