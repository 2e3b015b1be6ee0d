using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// The value wrapper for the list of FormatId events which is common in the capture use case
    /// </summary>
    [DataContract, ProtoContract]
    public class FormatIdListValueEventArgs : ValueEventArgs {
        // ctors
        public FormatIdListValueEventArgs(IEnumerable<FormatId> formatIds)
        {
            // Copies the sequence, so later changes to the caller's collection do not affect this
            // object.
            m_formatIds = new List<FormatId>(formatIds);
        }

        public FormatIdListValueEventArgs(){
            m_formatIds = new List<FormatId>();
        }


        // props
        [DataMember, ProtoMember(1)]
        private readonly List<FormatId> m_formatIds;
        /// <summary>
        /// Each read returns a fresh copy, so changes to it are never stored back.
        /// </summary>
        public List<FormatId> FormatIds { get{ return new List<FormatId>(m_formatIds); } }


        // overrides
        public override string ToString(){
            // Prints the list's type name, not its items.
            return base.ToString() + " " + FormatIds;
        }
    }
}
