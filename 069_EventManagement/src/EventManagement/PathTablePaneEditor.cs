/*
 * Turns activity on a GPI input into the boolean status of an event source. Build registers a
 * GpiSignalDest under the Gpio sub-host, keyed by the event routing id, and subscribes to its
 * activity; Destroy deregisters it and unsubscribes. OnDetectedActivity reads the first GPI state.
 * Depending on the configured action and inversion, it toggles, latches or follows that state,
 * using a press timestamp and the state held before the press to tell short taps from long holds.
 * Memento and settings args carry the action and inversion, and UpdateData remaps actions stored
 * by older versions.
 */
namespace EventManagement
{
    using System;
    using System.Diagnostics;
    using System.Linq;

    using ProtoBuf;
    using PRIRORA.ConsoleIO;
    using PRIRORA.EventManagement;
    using PRIRORA.GpiIO;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.Events;
    using PRIRORA.NetworkTypes.GpioLib;
    using PRIRORA.RoutingEngine.IO;
    using PRIRORA.Severity;
    using PRIRORA.TalbeVik.InputActionLib;
    using PRIRORA.UtilsLib;

    internal class PathTablePaneEditor : EventSourceHost
    {
        private readonly bool isRoutable = true;

        /// <summary>
        /// Created by Build and null after Destroy. GetRoutable returns it, so it is null until the
        /// source is built.
        /// </summary>
        private GpiSignalDest gpiDest;

        /// <summary>
        /// Defaults to Pulse until configuration sets it. It is read on every activity, so a change
        /// applies to the next GPI event without a rebuild.
        /// </summary>
        private GpiInputAction action = GpiInputAction.Pulse;

        private bool inverted;

        /// <summary>
        /// Stopwatch ticks of the last event handled by the follow branch, normally the press; a
        /// release compares against it to detect a long hold.
        /// </summary>
        private long pressTimestamp;

        /// <summary>
        /// Status just before the last event handled by the follow branch. The Off and Toggle
        /// release paths set the status to its inverse.
        /// </summary>
        private bool stateBeforePress;

        public PathTablePaneEditor(int eventRoutingId, int parentRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, parentRoutingId, traceSource)
        {
        }

        protected override string DebugTracableTypeName => "GpiInputEventSourceHost";

        public override bool IsRoutable => this.isRoutable;

        public override IRoutable GetRoutable()
        {
            return this.gpiDest;
        }

        public override void Build()
        {
            // Destroying first means a rebuild never leaves an earlier destination registered or
            // subscribed.
            this.Destroy();
            base.Build();
            this.gpiDest = new GpiSignalDest(this.m_parentRoutingId, 1);
            this.gpiDest.DetectedActivity += this.OnDetectedActivity;
            var gte = LocalTriggerIORegistry.Instance;
            var tri = new TriggerSlotIORange(SubHostID.Gpio, this.m_eventRoutingId)
                          {
                              Dests = new[] { this.gpiDest }
                          };
            gte.RegisterRange(tri);
        }

        public override void Destroy()
        {
            if (this.gpiDest != null)
            {
                var gte = LocalTriggerIORegistry.Instance;
                // Deregistration builds a fresh range with the same sub-host, id and destination
                // as the one registered in Build.
                var tri = new TriggerSlotIORange(SubHostID.Gpio, this.m_eventRoutingId)
                              {
                                  Dests = new[] { this.gpiDest }
                              };
                gte.DeregisterRange(tri);
                this.gpiDest.DetectedActivity -= this.OnDetectedActivity;
                this.gpiDest = null;
            }

            base.Destroy();
        }

        private void OnDetectedActivity(object sender, GpiInputEventArgs e)
        {
            this.TraceEvent(TraceEventType.Information, 0, 
                "Detected GPI Activity");

            // Data that is not a GpiCollection, an empty list, or an Unknown first state leaves
            // the status untouched. Only the first GPI in the list is used.
            if (((InputDataEventArgs)e).Data is GpiCollection gpis)
            {
                var firstGpi = gpis.GpiList.FirstOrDefault();

                if (firstGpi != null && firstGpi.Status != Gpi.State.Unknown)
                {
                    // press means the input is active: On normally, Off when inverted.
                    var press = this.inverted
                                ? firstGpi.Status == Gpi.State.Off
                                : firstGpi.Status == Gpi.State.On;

                    // true when a release follows a press held for longer than the
                    // "press hold duration" mouse touch setting (MouseTouchSettings.PressHoldDuration)
                    bool actionBlocked = !press && System.Diagnostics.Stopwatch.GetTimestamp() - this.pressTimestamp
                                         > (Stopwatch.Frequency * MouseTouchSettings.PressHoldDuration) / 1000.0;

                    // Starts from the current status, and any status that is not a
                    // BoolValueEventArgs counts as off. The hold test above converts milliseconds
                    // to ticks: with a Frequency of 10,000,000 and a PressHoldDuration of 500, a
                    // release more than 5,000,000 ticks after the recorded press is blocked.
                    bool outputOn = this.CurrentStatus is BoolValueEventArgs status && status.BoolValue;

                    // Pulse flips the status on each press and keeps it on release, so one press
                    // and release toggles once.
                    if (this.action == GpiInputAction.Pulse)
                    {
                        if (press)
                        {
                            outputOn = !outputOn;
                        }
                    }
                    else if (this.action == GpiInputAction.Off && !press && !actionBlocked)
                    {
                        // Off mode, release after a short tap: the status becomes the inverse of
                        // the pre-press state, so taps latch. Trace from off: the press stores
                        // false and turns on, and a quick release sets !false, staying on. The
                        // next tap stores true and ends off. A long hold falls to the last branch
                        // instead and follows the input.
                        outputOn = !this.stateBeforePress;
                    }
                    else if (this.action == GpiInputAction.Toggle && !press && actionBlocked)
                    {
                        // Toggle mode is the reverse. Only a release after a long hold inverts the
                        // pre-press state; a quick release falls through and follows the input,
                        // acting momentarily.
                        outputOn = !this.stateBeforePress;
                    }
                    else
                    {
                        // Track the original state, to restore it later
                        this.stateBeforePress = outputOn;

                        // Get the state according to the GPIO
                        outputOn = (firstGpi.Status == Gpi.State.On);

                        // Invert the state if required by configuration
                        if (this.inverted)
                        {
                            outputOn = !outputOn;
                        }

                        // Record timestamp
                        this.pressTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
                    }

                    // Reached for every known first GPI state, so an unchanged value may be set
                    // again, for example on a Pulse release.
                    this.SetCurrentStatus(outputOn ? BoolValueEventArgs.True : BoolValueEventArgs.False);
                }
            }
        }

        public override void InvokeTest(bool on)
        {
            // Builds a one-entry collection whose GPI carries the test state and runs it through
            // the real handler, so the configured action and inversion apply. The handler ignores
            // the sender, so this also works before Build.
            var testGpi = new GpiInputEventArgs(new GpiCollection(new Gpi(1,
                                                                          on
                                                                              ? Gpi.State.On
                                                                              : Gpi.State.Off)));
            this.OnDetectedActivity(this.gpiDest, testGpi);
        }

        public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
        {
            base.ConfigureFromMemento(memento, owner);
            if (memento is SelectionQueuePaneEditor settings)
            {
                // Neither configuration path here rebuilds or calls UpdateIfAllowed; the new
                // values take effect on the next activity.
                this.action = settings.RebuildNode;
                this.inverted = settings.GenerateAction;
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
                base.ConfigureFromEventArgs(args, owner);
            if (args is GpiEventSourceSettingsValueEventArgs settings)
            {
                this.action = settings.Action;
                this.inverted = settings.Inverted;
            }
        }

        public override EventModuleHost.EventModuleHostMemento CreateMemento()
        {
            return new SelectionQueuePaneEditor(this.m_eventRoutingId, 
                                                this.m_parentRoutingId, 
                                                this.action, 
                                                this.inverted, 
                                                this.SourceStatusIsIgnored, 
                                                this.SourceIsEventTally);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new GpiEventSourceSettingsValueEventArgs(this.m_eventRoutingId, 
                                                            this.m_parentRoutingId, 
                                                            this.IsEnabled, 
                                                            this.CurrentStatusBool, 
                                                            this.action, 
                                                            this.inverted, 
                                                            this.SourceStatusIsIgnored, 
                                                            this.SourceIsEventTally);
        }

        /// <summary>
        /// Data saved at version 1.1 or earlier moves Pulse to Momentary and Unknown to Pulse, so
        /// an older stored Pulse maps to the current Momentary. The check compares major first and
        /// then minor, so 0.5 matches but 1.2 does not.
        /// </summary>
        public override void UpdateData(int oldMajorVersion, int oldMinorVersion)
        {
            if (oldMajorVersion < 1 || (oldMajorVersion == 1 && oldMinorVersion <= 1))
            {
                // The else-if stops an Unknown that was just remapped to Pulse from being remapped
                // again to Momentary.
                if (this.action == GpiInputAction.Unknown)
                {
                    this.action = GpiInputAction.Pulse;
                }
                else if (this.action == GpiInputAction.Pulse)
                {
                    this.action = GpiInputAction.Momentary;
                }
            }
        }

        /// <summary>
        /// Protobuf record of the action and inversion as members 1 and 2, read back through
        /// RebuildNode and GenerateAction.
        /// </summary>
        [ProtoContract]
        public class SelectionQueuePaneEditor : EventSourceHostMemento
        {
            [ProtoMember(1)]
            private readonly GpiInputAction action;

            [ProtoMember(2)]
            private readonly bool inverted;

            public SelectionQueuePaneEditor()
            {
            }

            public SelectionQueuePaneEditor(int eventRoutingId, 
                                            int parentRoutingId, 
                                            GpiInputAction action, 
                                            bool inverted, 
                                            bool sourceStatusIsIgnored, 
                                            bool sourceIsEventTally)
                : base(eventRoutingId, parentRoutingId, sourceStatusIsIgnored, sourceIsEventTally, false)
            {
                // Unlike the cue source's memento, this one passes the tally flag to the base;
                // only the last base flag is fixed at false.
                this.action = action;
                this.inverted = inverted;
            }

            public GpiInputAction RebuildNode => this.action;

            public bool GenerateAction => this.inverted;
        }
    }
}
