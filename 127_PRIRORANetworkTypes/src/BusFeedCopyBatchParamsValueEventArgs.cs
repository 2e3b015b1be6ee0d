/*
 * Carries a list of AssignerRegularity values as one event payload, stored in a private field that
 * both serializers write as member 1.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class BusFeedCopyBatchParamsValueEventArgs : ValueEventArgs {
        [DataMember, ProtoMember(1)]
        private List<AssignerRegularity> m_assignerRegularities;

        public BusFeedCopyBatchParamsValueEventArgs(List<AssignerRegularity> assignerRegularities) {
            // Keeps the caller's list itself, not a copy, so later changes the caller makes show
            // up in this payload.
            m_assignerRegularities = assignerRegularities;
        }

        public BusFeedCopyBatchParamsValueEventArgs() {
            m_assignerRegularities = new List<AssignerRegularity>();
        }

        /// <summary>
        /// There is no setter, but the returned list is the stored one, so callers can edit its
        /// contents in place.
        /// </summary>
        public List<AssignerRegularity> AssignerRegularities {
            get { return m_assignerRegularities; }
        }
    }
}
