/*
 * Event data that reports GPIO states for one port: a port uid and a GpioCollection, both marked
 * for protobuf-net and DataContractSerializer.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    [ProtoContract]
    [DataContract]
    public class GpiStatesEventArgs : EventArgs
    {
        [ProtoMember(1)]
        [DataMember]
        private int m_gpioPortUid;

        [ProtoMember(2)]
        [DataMember]
        private GpioCollection m_gpioCollection;

        /// <summary>
        /// Leaves the port uid at its default of 0.
        /// </summary>
        public GpiStatesEventArgs(GpioCollection states)
        {
            m_gpioCollection = states;
        }

        public GpiStatesEventArgs(int gpioPortUid, GpioCollection gpioCollection)
        {
            m_gpioPortUid = gpioPortUid;
            m_gpioCollection = gpioCollection;
        }

        public GpiStatesEventArgs()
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
