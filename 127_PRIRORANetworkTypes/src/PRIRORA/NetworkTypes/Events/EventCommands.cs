using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    // Commands on an event, its sources and its destinations that EventCmdValueEventArgs,
    // EventSourceCmdValueEventArgs and EventDestinationCmdValueEventArgs list as subtypes.

    [ProtoContract]
    [DataContract]
    public class SetEventNameValueEventArgs : EventCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private string m_name;

        public SetEventNameValueEventArgs(Int32 eventUniqueId, string name) : base(eventUniqueId)
        {
            m_name = name;
        }

        public SetEventNameValueEventArgs() { }

        public string Name { get { return m_name; } }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventTypeValueEventArgs : EventCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private EventType m_type;

        public SetEventTypeValueEventArgs(Int32 eventUniqueId, EventType type) : base(eventUniqueId)
        {
            m_type = type;
        }

        public SetEventTypeValueEventArgs() { }

        public EventType Type { get { return m_type; } }
    }

    [ProtoContract]
    [DataContract]
    public class SelectEventValueEventArgs : EventCmdValueEventArgs
    {
        public SelectEventValueEventArgs(Int32 eventUniqueId) : base(eventUniqueId) { }

        public SelectEventValueEventArgs() { }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventTriggerTypeValueEventArgs : EventCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private EventTriggerType m_triggerType;

        public SetEventTriggerTypeValueEventArgs(Int32 eventUniqueId, EventTriggerType triggerType) : base(eventUniqueId)
        {
            m_triggerType = triggerType;
        }

        public SetEventTriggerTypeValueEventArgs() { }

        public EventTriggerType TriggerType { get { return m_triggerType; } }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventTallySourceIdValueEventArgs : EventCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_eventTallySourceId;

        public SetEventTallySourceIdValueEventArgs(Int32 eventUniqueId, int eventTallySourceId) : base(eventUniqueId)
        {
            m_eventTallySourceId = eventTallySourceId;
        }

        public SetEventTallySourceIdValueEventArgs() { }

        public int EventTallySourceId { get { return m_eventTallySourceId; } }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventEnabledValueEventArgs : EventCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private bool m_enabled;

        public SetEventEnabledValueEventArgs(Int32 eventUniqueId, bool enabled) : base(eventUniqueId)
        {
            m_enabled = enabled;
        }

        public SetEventEnabledValueEventArgs() { }

        public bool Enabled { get { return m_enabled; } }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventSourceTypeValueEventArgs : EventSourceCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private EventSourceType m_type;

        public SetEventSourceTypeValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId, EventSourceType type)
            : base(eventUniqueId, sourceUniqueId)
        {
            m_type = type;
        }

        public SetEventSourceTypeValueEventArgs() { }

        public EventSourceType Type { get { return m_type; } }
    }

    [ProtoContract]
    [DataContract]
    public class SelectEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public SelectEventSourceValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId) : base(eventUniqueId, sourceUniqueId) { }

        public SelectEventSourceValueEventArgs() { }
    }

    [ProtoContract]
    [DataContract]
    public class TestEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        public TestEventSourceValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId) : base(eventUniqueId, sourceUniqueId) { }

        public TestEventSourceValueEventArgs() { }

        // The test's on or off state (the setup menu's test buttons, 150; the event manager, 069, tests the
        // module with it).
        [ProtoMember(1)]
        [DataMember]
        private bool m_on;

        public TestEventSourceValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId, bool on) : base(eventUniqueId, sourceUniqueId)
        {
            m_on = on;
        }

        public bool On { get { return m_on; } }
    }

    [ProtoContract]
    [DataContract]
    public class SetEventDestinationTypeValueEventArgs : EventDestinationCmdValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private EventDestinationType m_type;

        public SetEventDestinationTypeValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId, EventDestinationType type)
            : base(eventUniqueId, destinationUniqueId)
        {
            m_type = type;
        }

        public SetEventDestinationTypeValueEventArgs() { }

        public EventDestinationType Type { get { return m_type; } }
    }

    [ProtoContract]
    [DataContract]
    public class TestEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        public TestEventDestinationValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId) : base(eventUniqueId, destinationUniqueId) { }

        public TestEventDestinationValueEventArgs() { }

        // The test's on or off state (the setup menu's test buttons, 150; the event manager, 069, tests the
        // module with it).
        [ProtoMember(1)]
        [DataMember]
        private bool m_on;

        public TestEventDestinationValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId, bool on) : base(eventUniqueId, destinationUniqueId)
        {
            m_on = on;
        }

        public bool On { get { return m_on; } }
    }
}
