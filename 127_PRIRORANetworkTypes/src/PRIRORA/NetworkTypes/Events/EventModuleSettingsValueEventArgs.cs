using System.Runtime.Serialization;
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>
    /// Settings shared by an event's sources and destinations: the event and the module they
    /// belong to, whether the module is enabled, its state and how it was created.
    /// </summary>
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(EventSourceSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(EventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(EventSourceSettingsValueEventArgs))]
    [KnownType(typeof(EventDestinationSettingsValueEventArgs))]
    public abstract class EventModuleSettingsValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_eventRoutingId;
        [ProtoMember(2)]
        [DataMember]
        private int m_moduleRoutingId;
        [ProtoMember(3)]
        [DataMember]
        private bool m_isEnabled;
        [ProtoMember(4)]
        [DataMember]
        private bool m_state;
        [ProtoMember(5)]
        [DataMember]
        private ModuleCreationType m_creationType;

        protected EventModuleSettingsValueEventArgs(int eventRoutingId, int moduleRoutingId, bool isEnabled, bool state,
                                                    ModuleCreationType creationType = ModuleCreationType.Unknown)
        {
            m_eventRoutingId = eventRoutingId;
            m_moduleRoutingId = moduleRoutingId;
            m_isEnabled = isEnabled;
            m_state = state;
            m_creationType = creationType;
        }

        protected EventModuleSettingsValueEventArgs()
        {
        }

        public int EventRoutingId { get { return m_eventRoutingId; } }

        public int ModuleRoutingId { get { return m_moduleRoutingId; } }

        public bool IsEnabled { get { return m_isEnabled; } }

        public bool State { get { return m_state; } }

        public ModuleCreationType CreationType { get { return m_creationType; } }

        /// <summary>Name of the settings kind, as the event manager stores it.</summary>
        public abstract string SettingsClassName { get; }
    }

    /// <summary>Settings of an event's destination; the kinds of destination derive from it.</summary>
    [ProtoContract]
    [DataContract]
    [ProtoInclude(100, typeof(AfvEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(AfvEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(101, typeof(CueEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(CueEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(102, typeof(FaderEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(FaderEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(103, typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(FunctionEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(104, typeof(GpiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(GpiEventDestinationSettingsValueEventArgs))]
    [ProtoInclude(105, typeof(MidiEventDestinationSettingsValueEventArgs))]
    [KnownType(typeof(MidiEventDestinationSettingsValueEventArgs))]
    public abstract class EventDestinationSettingsValueEventArgs : EventModuleSettingsValueEventArgs
    {
        protected EventDestinationSettingsValueEventArgs(int eventRoutingId, int destinationRoutingId, bool isEnabled, bool state,
                                                         ModuleCreationType creationType = ModuleCreationType.Unknown)
            : base(eventRoutingId, destinationRoutingId, isEnabled, state, creationType)
        {
        }

        protected EventDestinationSettingsValueEventArgs()
        {
        }
    }
}
