using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.GpioLib;
using ProtoBuf;
using PRIRORA.ConsoleIO;
using PRIRORA.GpiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.EventManagement;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.Severity;

namespace EventManagement
{
    /// <summary>
    /// Fires GPI triggers based on the incoming bool state.
    /// Used when an event has bool state due to link/signal/threshold.
    /// </summary>
    internal class FileContextPluginEventArgs : EventDestinationHost
    {
        /// <summary>
        /// Signal source used to output the GPO.
        /// </summary>
        private GpiSignalSource m_gpiSumOutput;

        /// <summary>
        /// Current state of the GPO, true on GPO Output, false if not.
        /// </summary>
        private Boolean m_gpiState;

        /// <summary>
        /// What action for this GPO.
        /// </summary>
        private GpiOutputAction m_gpoAction;

        /// <summary>
        /// Invert the GPO or leave as is.
        /// </summary>
        private Boolean m_inverted;

        /// <summary>
        /// Always true, so this host always reports itself routable and hands out its GPO source
        /// through GetRoutable.
        /// </summary>
        private readonly Boolean m_UsesOutput = true;


        public FileContextPluginEventArgs(Int32 eventRoutingId, Int32 moduleRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, moduleRoutingId, traceSource)
        {
            m_gpoAction = GpiOutputAction.Follow;
            m_inverted = false;
        }

        protected override String DebugTracableTypeName
        {
            get { return "GpiOutputEventDestinationHost"; }
        }

        public override Boolean IsRoutable
        {
            get { return m_UsesOutput; }
        }

        public override IRoutable GetRoutable()
        {
            return m_gpiSumOutput;
        }

        /// <summary>
        /// Destroy runs first so a rebuild deregisters the previous source before registering a new
        /// one, leaving only one registration per event routing id.
        /// </summary>
        public override void Build()
        {
            Destroy();
            base.Build();

            // The source carries a single GPO, numbered 1; Fire only ever drives that one.
            m_gpiSumOutput = new GpiSignalSource(m_parentRoutingId, 1);

            LocalTriggerIORegistry.Instance.RegisterRange(new TriggerSlotIORange(SubHostID.Event, m_eventRoutingId)
            { Sources = new[] { m_gpiSumOutput } });
        }

        public override void Destroy()
        {
            if (m_gpiSumOutput != null)
            {

                // Deregistration is passed the same destination slot and the same source instance
                // that Build registered.
                LocalTriggerIORegistry.Instance.DeregisterRange(new TriggerSlotIORange(SubHostID.Event, m_eventRoutingId)
                { Sources = new[] { m_gpiSumOutput } });

                m_gpiSumOutput = null;
            }

            base.Destroy();
        }
        /// <summary>
        /// Unknown means "do nothing": any path that leaves state at Unknown sends no output and keeps
        /// the remembered GPO state.
        /// </summary>
        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            var state = Gpo.State.Unknown;
            // A forced status (from InvokeTest) takes precedence over the stored status; a status
            // that is not a BoolValueEventArgs produces no output.
            var args = (forceStatusArgs??CurrentStatus) as BoolValueEventArgs;
            if (args != null)
            {
                Boolean triggered = args.BoolValue;
                // Pulse fires only on a true input; a false input sends nothing. Inverted pulses
                // send PulseOff, otherwise PulseOn.
                if (m_gpoAction == GpiOutputAction.Pulse && triggered)
                {
                    state = m_inverted ? Gpo.State.PulseOff : Gpo.State.PulseOn;
                }
                else if (m_gpoAction == GpiOutputAction.Follow)
                {
                    // Follow tracks every change: for example, triggered=true and not inverted
                    // gives On, while triggered=true and inverted gives Off.
                    state = m_inverted != triggered ? Gpo.State.On : Gpo.State.Off;
                }
                else if (m_gpoAction == GpiOutputAction.Toggle)
                {
                    // Toggle flips only on the active edge (triggered differs from inverted) and
                    // alternates according to the last output recorded in m_gpiState.
                    if (m_inverted != triggered)
                    {
                        state = m_gpiState ? Gpo.State.Off : Gpo.State.On;
                    }
                }
                else if (m_gpoAction == GpiOutputAction.latch || m_gpoAction == GpiOutputAction.unlatch)
                {
                    if (m_inverted != triggered)
                    {
                        // Latch sends On and unlatch sends Off when not inverted;
                        // inverting swaps them. Nothing is sent on the inactive edge.
                        state = (m_gpoAction == GpiOutputAction.latch && !m_inverted || m_gpoAction == GpiOutputAction.unlatch && m_inverted) ? Gpo.State.On : Gpo.State.Off;
                    }
                }
            }


            if (state != Gpo.State.Unknown)
            {
                TraceEvent(TraceEventType.Information, 0, "Generating GPO Output");
                // After output, m_gpiState records On and PulseOff as true; Toggle reads this
                // on its next active edge.
                m_gpiSumOutput.GenerateOutput(new GpoCollection(new System.Collections.Generic.List<Gpo>() { new Gpo(1, state) }));
                //Update gpi state based upon what we just fired.
                m_gpiState = state == Gpo.State.On || state == Gpo.State.PulseOff;
            }
        }

        public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
        {
            // Mementos of any other type are ignored and leave the current action and inversion in
            // place.
            var gpioHostMemento = memento as ToolboxLoaderPluginEventArgs;
            if (gpioHostMemento != null)
            {
                m_gpoAction = gpioHostMemento.ToggleFile;
                m_inverted = gpioHostMemento.NavigateAddin;
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            // The base call applies the enabled flag before the GPO-specific fields are read.
            base.ConfigureFromEventArgs(args, owner);

            var gpioEventArgs = args as GpiEventDestinationSettingsValueEventArgs;
            if (gpioEventArgs != null)
            {
                m_gpoAction = gpioEventArgs.Action;
                m_inverted = gpioEventArgs.Inverted;
            }
        }

        public override EventModuleHostMemento CreateMemento()
        {
            return new ToolboxLoaderPluginEventArgs(m_eventRoutingId,
                                                   m_parentRoutingId,
                                                   m_gpoAction,
                                                   m_inverted);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new GpiEventDestinationSettingsValueEventArgs(m_eventRoutingId,
                                                                 m_parentRoutingId,
                                                                 IsEnabled,
                                                                 CurrentStatusBool,
                                                                 m_gpoAction,
                                                                 m_inverted);
        }

        /// <summary>
        /// Settings saved at version 1.1 or earlier are remapped to the current action
        /// meanings: None→Follow, Toggle→Follow inverted, Follow→Pulse, Pulse→Pulse inverted. Other
        /// actions stay as they are.
        /// </summary>
        public override void UpdateData(int oldMajorVersion, int oldMinorVersion)
        {
            // Major first, then minor, so for example 0.5 is remapped and 1.2 or 2.0 is not.
            if (oldMajorVersion < 1 || (oldMajorVersion == 1 && oldMinorVersion <= 1))
            {
                if (m_gpoAction == GpiOutputAction.None)
                {
                    m_gpoAction = GpiOutputAction.Follow;
                    m_inverted = false;
                }
                else if (m_gpoAction == GpiOutputAction.Toggle)
                {
                    m_gpoAction = GpiOutputAction.Follow;
                    m_inverted = true;
                }
                else if (m_gpoAction == GpiOutputAction.Follow)
                {
                    m_gpoAction = GpiOutputAction.Pulse;
                    m_inverted = false;
                }
                else if (m_gpoAction == GpiOutputAction.Pulse)
                {
                    m_gpoAction = GpiOutputAction.Pulse;
                    m_inverted = true;
                }
            }

        }


        /// <summary>
        /// Protobuf field numbers 1 and 2 identify the stored fields; renumbering them breaks
        /// settings already saved.
        /// </summary>
        [Serializable]
        [ProtoContract]
        public class ToolboxLoaderPluginEventArgs : EventDestinationHostMemento
        {
            [ProtoMember(1)]
            private readonly GpiOutputAction m_gpoAction;

            [ProtoMember(2)]
            private readonly Boolean m_inverted;

            /// <summary>
            /// Parameterless constructor required for protobuf-net deserialisation.
            /// </summary>
            public ToolboxLoaderPluginEventArgs()
            {
            }

            public ToolboxLoaderPluginEventArgs(Int32 eventRoutingId, Int32 moduleRoutingId, GpiOutputAction gpoAction, Boolean inverted)
                : base(eventRoutingId, moduleRoutingId)
            {
                m_gpoAction = gpoAction;
                m_inverted = inverted;
            }

            public GpiOutputAction ToggleFile
            {
                get { return m_gpoAction; }
            }

            public Boolean NavigateAddin
            {
                get { return m_inverted; }
            }
        }
    }
}
