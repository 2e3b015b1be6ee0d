/*
 * Pairs an AssignerRegularity with an integer regular as a value with equality on both parts.
 * Empty is a shared NotSet/0 instance. The setters are private, so only the constructor or the
 * serializers fill the two properties.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Pair a <see cref="AssignerRegularity"/> and regular (bank or page), typically used as part of a <see cref="ValueEventArgs"/> payload.
    /// </summary>
    [DataContract, ProtoContract]
    public class RegularAndRegularity {
        /// <summary>
        /// Shared by every user; its private setters keep outside code from altering it through the
        /// properties.
        /// </summary>
        public static readonly RegularAndRegularity Empty = new RegularAndRegularity(AssignerRegularity.NotSet, 0);

        public RegularAndRegularity(AssignerRegularity regularity, int regular) {
            Regular = regular;
            Regularity = regularity;
        }

        /// <summary> Serialization ctor </summary>
        public RegularAndRegularity() {
        }

        [DataMember, ProtoMember(1)]
        public int Regular { get; private set; }

        [DataMember, ProtoMember(2)]
        public AssignerRegularity Regularity { get; private set; }

        /// <summary>
        /// Requires the exact same runtime type, so a subclass instance never equals an instance of
        /// this class.
        /// </summary>
        public bool Equals(RegularAndRegularity other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }

            if (other.GetType() != GetType()) {
                return false;
            }

            return Regularity.Equals(other.Regularity) && Regular.Equals(other.Regular);
        }

        /// <summary>
        /// A reference to itself is equal at once. Any other object goes through the typed
        /// overload, where a non-matching type becomes null and compares false.
        /// </summary>
        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }

            return Equals(obj as RegularAndRegularity);
        }

        public override int GetHashCode() {
            return (int)Regularity << 10 + Regular;
        }

        public override string ToString() {
            return Regularity.ToString() + " " + Regular.ToString();
        }
    }
}
