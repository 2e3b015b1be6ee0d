using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Events
{
    /// <summary>One destination of an event, as EventSourceValueEventArgs is one source.</summary>
    [ProtoContract]
    [DataContract]
    public class EventDestinationValueEventArgs : ValueEventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_uniqueId;
        [ProtoMember(2)]
        [DataMember]
        private EventDestinationType m_type;
        [ProtoMember(3)]
        [DataMember]
        private EventDestinationSettingsValueEventArgs m_settings;

        public EventDestinationValueEventArgs(int uniqueId, EventDestinationType type, EventDestinationSettingsValueEventArgs settings)
        {
            m_uniqueId = uniqueId;
            m_type = type;
            m_settings = settings;
        }

        public EventDestinationValueEventArgs()
        {
        }

        public int UniqueId { get { return m_uniqueId; } }

        public EventDestinationType Type { get { return m_type; } }

        public EventDestinationSettingsValueEventArgs Settings { get { return m_settings; } }
    }
}
