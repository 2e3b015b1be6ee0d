/*
 * Names a regular within a regularity together with an index, as an event value with ordinal value
 * equality and a compact display form. Its properties are public and settable after construction.
 */
using ProtoBuf;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class RegularValueEventArgs : ValueEventArgs {
        public RegularValueEventArgs() {
            // The serialization constructor leaves Name null and the numeric fields at their
            // defaults.
            Name = null;
        }

        public RegularValueEventArgs(string name, int regular, AssignerRegularity regularity, int index) {
            Name = name;
            Regular = regular;
            Regularity = regularity;
            Index = index;
        }

        [DataMember, ProtoMember(1)]
        public string Name { get; set; }

        [DataMember, ProtoMember(2)]
        public int Regular { get; set; }

        [DataMember, ProtoMember(3)]
        public AssignerRegularity Regularity { get; set; }

        [DataMember, ProtoMember(4)]
        public int Index { get; set; }

        public override string ToString() {
            return base.ToString() + " " + Name + " " + Regularity.ToString() + " " + Regular.ToString() + " " + Index.ToString();
        }

        public override string ToDisplayString() {
            // Regular is padded to three digits but Index is not. For example, regular 7 with
            // index 2 shows as the regularity label followed by "2 007".
            return String.Format("{0} {1} {2:000}", AssignerRegularityHelper.Label(Regularity), Index, Regular);
        }

        public bool Equals(RegularValueEventArgs other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            if (other.GetType() != GetType()) {
                return false;
            }
            // Name is compared ordinally, so a difference in case makes the values unequal; two
            // null names count as equal.
            return string.Equals(Name, other.Name, StringComparison.Ordinal) && Regular == other.Regular && Regularity == other.Regularity && Index == other.Index;
        }

        public override bool Equals(object obj) {
            return Equals(obj as RegularValueEventArgs);
        }

        public override int GetHashCode() {
            // XOR of the four parts, with a null name counted as 0; Convert.ToInt32 turns the enum
            // into its number.
            return (Name == null ? 0 : Name.GetHashCode()) ^ Regular ^ Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Index;
        }
    }
}
