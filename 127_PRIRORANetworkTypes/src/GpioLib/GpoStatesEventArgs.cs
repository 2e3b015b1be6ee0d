/*
 * Event data for one port that carries a port uid and a GpioCollection, marked for both
 * protobuf-net and DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class GpoStatesEventArgs : EventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_gpioPortUid;

        [DataMember]
        [ProtoMember(2)]
        private GpioCollection m_gpioCollection;

        /// <summary>
        /// Leaves the port uid at its default of 0.
        /// </summary>
        public GpoStatesEventArgs(GpioCollection states)
        {
            m_gpioCollection = states;
        }

        public GpoStatesEventArgs(int gpioPortUid, GpioCollection gpioCollection)
        {
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        public GpoStatesEventArgs()
        {
        }

        public int GpioPortUid { get { return m_gpioPortUid; } }

        /// <summary>
        /// Returns the stored collection itself, not a copy; it is null after the parameterless
        /// constructor unless deserialization fills it.
        /// </summary>
        public GpioCollection GpioCollection
        {
            get { return m_gpioCollection; }
        }
    }
}
