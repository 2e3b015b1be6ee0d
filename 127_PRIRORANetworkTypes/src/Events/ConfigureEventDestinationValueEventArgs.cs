/*
 * Command that carries a settings object for one destination of one event. The event id and the
 * destination id are held by the base types, and the settings are this type's own member 1.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class ConfigureEventDestinationValueEventArgs : EventDestinationCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventDestinationSettingsValueEventArgs m_settings;

        public ConfigureEventDestinationValueEventArgs(Int32 eventUniqueId, Int32 destinationUniqueId, EventDestinationSettingsValueEventArgs settings)
            : base(eventUniqueId, destinationUniqueId)
        {
            m_settings = settings;
        }

        /// <summary>
        /// For serializers; Settings stays null until the data fills it.
        /// </summary>
        public ConfigureEventDestinationValueEventArgs()
        {
        }

        public EventDestinationSettingsValueEventArgs Settings { get { return m_settings; } }
    }
}
