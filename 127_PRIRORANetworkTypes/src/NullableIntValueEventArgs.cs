/*
 * Wraps an optional integer as an event value, with value equality that matches only the exact
 * same type, and a display form that shows a dash when there is no number.
 */
using ProtoBuf;
using System;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {

    [DataContract, ProtoContract]
    public class NullableIntValueEventArgs : ValueEventArgs {
        [DataMember, ProtoMember(1)]
        public readonly int? NullableIntValue;

        public NullableIntValueEventArgs() {
            NullableIntValue = null;
        }

        public NullableIntValueEventArgs(int? nullableIntValue) {
            NullableIntValue = nullableIntValue;
        }

        public override string ToString() {
            // With no value, Nullable.ToString gives an empty string, so the result ends in a bare
            // space.
            return base.ToString() + " " + NullableIntValue.ToString();
        }

        public override string ToDisplayString() {
            // Example: 42 displays as "42", and null displays as "-".
            return NullableIntValue.HasValue ? NullableIntValue.ToString() : "-";
        }

        public bool Equals(NullableIntValueEventArgs other) {
            if (ReferenceEquals(null, other)) {
                return false;
            }
            // Requires the exact runtime type, so a subclass instance holding the same number is
            // not equal.
            if (other.GetType() != GetType()) {
                return false;
            }
            // Two empty values compare equal here, and a null never equals 0.
            return NullableIntValue.Equals(other.NullableIntValue);
        }

        public override bool Equals(object obj) {
            if (ReferenceEquals(this, obj)) {
                return true;
            }
            return Equals(obj as NullableIntValueEventArgs);
        }

        public override int GetHashCode() {
            // Null and 0 both hash to 0; Equals still tells them apart.
            return NullableIntValue.HasValue ? NullableIntValue.Value : 0;
        }
    }
}
