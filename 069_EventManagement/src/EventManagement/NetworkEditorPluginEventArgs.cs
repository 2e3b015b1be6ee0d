/*
 * Sends one configured MIDI message each time the incoming bool status is true. Build creates a
 * MidiSignalSource and registers it with the local trigger I/O registry under the event's routing
 * id. Status changes arrive through the base class, which checks that the event and destination
 * are enabled before calling Fire. The message and the all-channels flag come from either a saved
 * memento or settings event args. They leave again through CreateMemento and CollateEventArgs, and
 * CollateEventArgs also carries the creation type.
 */
using System;
using PRIRORA.NetworkTypes.Events;
using PRIRORA.NetworkTypes.OutputActionLib;
using ProtoBuf;
using PRIRORA.ConsoleIO;
using PRIRORA.MidiIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MidiLib;
using PRIRORA.EventManagement;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.Severity;

namespace EventManagement
{
    /// <summary>
    /// Sends a user defined MIDI message when triggered.
    /// Used when an event has bool state due to link/signal/threshold.
    /// </summary>
    internal class NetworkEditorPluginEventArgs : EventDestinationHost
    {
        /// <summary>
        /// Signal source used to send the MIDI message
        /// </summary>
        private MidiSignalSource m_midiOutput;

        /// <summary>
        /// MIDI messge to send
        /// </summary>
        private MidiMessage m_messageOut;

        /// <summary>
        /// Send the MIDI message to all channels when true, else use the channel in <see cref="m_messageOut"/>
        /// </summary>
        private Boolean m_sendAll;

        /// <summary>
        /// Always true, so the host reports itself routable even before Build, when GetRoutable
        /// still returns null.
        /// </summary>
        private readonly Boolean m_UsesOutput = true;

        public NetworkEditorPluginEventArgs(Int32 eventRoutingId, Int32 moduleRoutingId, SeverityTraceSource traceSource)
            : base(eventRoutingId, moduleRoutingId, traceSource)
        {
            // Default until settings arrive: the message goes to all channels rather than only the
            // channel inside the message.
            m_sendAll = true;
        }

        protected override String DebugTracableTypeName
        {
            get { return "MidiOutputEventDestinationHost"; }
        }

        public override Boolean IsRoutable
        {
            get { return m_UsesOutput; }
        }

        public override IRoutable GetRoutable()
        {
            return m_midiOutput;
        }

        public override void Build()
        {
            // Destroy runs first, so a rebuild deregisters the previous source before a new one
            // replaces it.
            Destroy();
            base.Build();

            m_midiOutput = new MidiSignalSource(m_parentRoutingId);

            LocalTriggerIORegistry.Instance.RegisterRange(new TriggerSlotIORange(SubHostID.Event, m_eventRoutingId)
            { Sources = new[] { m_midiOutput } });
        }

        public override void Destroy()
        {

            if (m_midiOutput != null)
            {

                LocalTriggerIORegistry.Instance.DeregisterRange( new TriggerSlotIORange(SubHostID.Event, m_eventRoutingId)
                { Sources = new[] { m_midiOutput } });
            }

            base.Destroy();
        }

        protected override void Fire(EventArgs forceStatusArgs = null)
        {
            // A forced status, as passed by InvokeTest, takes precedence over CurrentStatus. Only
            // a true bool sends. A false, null or non-bool status sends nothing. There is no edge
            // check, so each Fire with true sends the message again.
            var args = (forceStatusArgs ?? CurrentStatus) as BoolValueEventArgs;
            if (args != null && args.BoolValue)
            {
                var MidiOutput = new MidiOutputActionEventArgs(m_messageOut, true, true, m_sendAll);
                m_midiOutput.GenerateOutput(MidiOutput);
            }
        }

        public override void ConfigureFromMemento(EventModuleHost.EventModuleHostMemento memento, Event owner)
        {
            // Only a memento of this host's own nested type is applied, and any other is ignored.
            // The base configuration is not called. A matching memento also sets the creation type
            // to Loaded.
            var midiOutputHostMemento = memento as ServerCollectionPluginEventArgs;
            if (midiOutputHostMemento != null)
            {
                m_messageOut = midiOutputHostMemento.DeleteSolution;
                m_sendAll = midiOutputHostMemento.PrintSelection;

                // Legacy midi stuff.
                CreationType = ModuleCreationType.Loaded;
            }
        }

        public override void ConfigureFromEventArgs(EventModuleSettingsValueEventArgs args, Event owner)
        {
            // The base call copies the enabled flag onto the event destination before the
            // MIDI-specific fields are read.
            base.ConfigureFromEventArgs(args, owner);

            var midiEventArgs = args as MidiEventDestinationSettingsValueEventArgs;
            if (midiEventArgs != null)
            {
                m_messageOut = midiEventArgs.Message;
                m_sendAll = midiEventArgs.SendToAllChannels;
            }
        }

        public void UncheckPath(EventModuleSettingsValueEventArgs settings, Event owner, ModuleCreationType creationType)
        {
            // Unknown leaves the current creation type unchanged; any other value replaces it
            // before the settings are applied.
            if (creationType != ModuleCreationType.Unknown)
            {
                CreationType = creationType;
            }

            ConfigureFromEventArgs(settings, owner);
        }



        public override EventModuleHostMemento CreateMemento()
        {
            // The memento stores only the message and the channel flag, not the creation type;
            // ConfigureFromMemento sets Loaded instead.
            return new ServerCollectionPluginEventArgs(m_eventRoutingId,
                                         m_parentRoutingId,
                                         m_messageOut,
                                         m_sendAll);
        }

        public override EventModuleSettingsValueEventArgs CollateEventArgs()
        {
            return new MidiEventDestinationSettingsValueEventArgs(m_eventRoutingId,
                                         m_parentRoutingId,
                                         IsEnabled,
                                         CurrentStatusBool,
                                         m_messageOut,
                                         m_sendAll,
                                         CreationType);
        }

        [Serializable]
        [ProtoContract]
        public class ServerCollectionPluginEventArgs : EventDestinationHostMemento
        {
            /// <summary>
            /// Protobuf fields 1 and 2. The parameterless constructor lets deserializers create the
            /// instance before these fields are filled.
            /// </summary>
            [ProtoMember(1)]
            private readonly MidiMessage m_MidiMessage;

            [ProtoMember(2)]
            private readonly Boolean m_sendToAllChannels;

            public ServerCollectionPluginEventArgs()
            {
            }

            public ServerCollectionPluginEventArgs(Int32 eventRoutingId, Int32 moduleRoutingId, MidiMessage MidiMessage, Boolean sendToAllChannels)
                : base(eventRoutingId, moduleRoutingId)
            {
                m_MidiMessage = MidiMessage;
                m_sendToAllChannels = sendToAllChannels;
            }

            public MidiMessage DeleteSolution
            {
                get { return m_MidiMessage; }
            }

            public Boolean PrintSelection
            {
                get { return m_sendToAllChannels; }
            }
        }
    }
}
