/*
 * Carries an ordered list of regularity/regular pairs as one event value. Equality compares the
 * lists pair by pair in order, and the hash comes from the same list.
 */
using ProtoBuf;
using PRIRORA.UtilsLib;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    /// <summary>Packaging of the list of parameters to send with the CA008_RoutingTrigger.Event</summary>
    [DataContract, ProtoContract]
    public class RegularAndRegularityListValueEventArgs : ValueEventArgs {
        [DataMember, ProtoMember(1)]
        private List<RegularAndRegularity> m_regularAndRegularities;

        public RegularAndRegularityListValueEventArgs() {
            m_regularAndRegularities = new List<RegularAndRegularity>();
        }

        public RegularAndRegularityListValueEventArgs(List<RegularAndRegularity> regularAndRegularities) {
            // Stores the given list itself, not a copy; a null argument leaves the property null.
            m_regularAndRegularities = regularAndRegularities;
        }

        public List<RegularAndRegularity> RegularAndRegularities {
            get { return m_regularAndRegularities; }
        }

        public bool Equals(RegularAndRegularityListValueEventArgs other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }
            if (other.GetType() != GetType()) {
                return false;
            }
            // SequenceEqual compares element by element in order using each pair's Equals, so the
            // same pairs in a different order are not equal.
            return RegularAndRegularities.SequenceEqual(other.RegularAndRegularities);
        }

        public override bool Equals(object obj) {
            // An object of any other type becomes null through the cast and yields false.
            return Equals(obj as RegularAndRegularityListValueEventArgs);
        }

        public override int GetHashCode() {
            return RegularAndRegularities.GetHashCodeOfEnumerable();
        }
    }
}
