using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>The latest input states of every GPI port, one entry per port.</summary>
    [DataContract, ProtoContract]
    public class GpiStatesListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        private readonly List<GpiStatesEventArgs> m_gpiStates;

        public GpiStatesListValueEventArgs()
        {
            m_gpiStates = new List<GpiStatesEventArgs>();
        }

        /// <summary>Copies the sequence, so later changes to the caller's collection do not show here.</summary>
        public GpiStatesListValueEventArgs(IEnumerable<GpiStatesEventArgs> gpiStates)
        {
            m_gpiStates = new List<GpiStatesEventArgs>(gpiStates);
        }

        public List<GpiStatesEventArgs> GpiStates
        {
            get { return m_gpiStates; }
        }
    }
}
