/*
 * Command that carries a settings object for one source of one event. The event id and the source
 * id are held by the base types, and the settings are this type's member 1.
 */
using System;
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events
{
    [ProtoContract]
    [DataContract]
    public class ConfigureEventSourceValueEventArgs : EventSourceCmdValueEventArgs
    {
        [DataMember]
        [ProtoMember(1)]
        private EventSourceSettingsValueEventArgs m_settings;

        public ConfigureEventSourceValueEventArgs(Int32 eventUniqueId, Int32 sourceUniqueId, EventSourceSettingsValueEventArgs settings)
            : base(eventUniqueId, sourceUniqueId)
        {
            m_settings = settings;
        }

        /// <summary>
        /// For serializers; Settings stays null until the data fills it.
        /// </summary>
        public ConfigureEventSourceValueEventArgs()
        {
        }

        public EventSourceSettingsValueEventArgs Settings { get { return m_settings; } }
    }
}
