using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.GpioLib
{
    /// <summary>The latest output states of every GPI destination, one entry per destination.</summary>
    [DataContract, ProtoContract]
    public class GpoStatesListValueEventArgs : ValueEventArgs
    {
        [DataMember, ProtoMember(1)]
        private readonly List<GpoStatesEventArgs> m_gpoStates;

        public GpoStatesListValueEventArgs()
        {
            m_gpoStates = new List<GpoStatesEventArgs>();
        }

        /// <summary>Copies the sequence, so later changes to the caller's collection do not show here.</summary>
        public GpoStatesListValueEventArgs(IEnumerable<GpoStatesEventArgs> gpoStates)
        {
            m_gpoStates = new List<GpoStatesEventArgs>(gpoStates);
        }

        public List<GpoStatesEventArgs> GpoStates
        {
            get { return m_gpoStates; }
        }
    }
}
