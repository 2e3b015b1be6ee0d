/*
 * Carries a list of regularities as one event value, with order-sensitive list equality. The list
 * is public and settable, so it can be null, which the hash allows for.
 */
using ProtoBuf;
using PRIRORA.UtilsLib;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class RegularityListValueEventArgs : ValueEventArgs {
        public RegularityListValueEventArgs() {
            Regularities = new List<AssignerRegularity>();
        }

        public RegularityListValueEventArgs(List<AssignerRegularity> regularities) {
            // Keeps the passed list itself rather than a copy.
            Regularities = regularities;
        }

        [DataMember, ProtoMember(1)]
        public List<AssignerRegularity> Regularities { get; set; }

        public bool Equals(RegularityListValueEventArgs other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            if (other.GetType() != GetType()) {
                return false;
            }
            // Element-wise, order-sensitive comparison of enum values: [A, B] does not equal [B,
            // A].
            return Regularities.SequenceEqual(other.Regularities);
        }

        public override bool Equals(object obj) {
            return Equals(obj as RegularityListValueEventArgs);
        }

        public override int GetHashCode() {
            int hashCode = 0;
            // Guards against a null list, which the public setter or this constructor allow; the
            // hash is 0 in that case.
            if (Regularities != null) {
                hashCode = Regularities.GetHashCodeOfEnumerable();
            }
            return hashCode;
        }
    }
}
