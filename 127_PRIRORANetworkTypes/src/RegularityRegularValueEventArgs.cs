/*
 * Carries a regularity and a regular number as one event value. It has a shared NotSet instance, a
 * padded display form and equality on both fields, and it can turn itself into a
 * RegularAndRegularity pair.
 */
using ProtoBuf;
using System;
using System.Globalization;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class RegularityRegularValueEventArgs : ValueEventArgs {
        public RegularityRegularValueEventArgs() {
            Regularity = AssignerRegularity.NotSet;
            Regular = 0;
        }

        public RegularityRegularValueEventArgs(AssignerRegularity regularity, int regular) {
            Regularity = regularity;
            Regular = regular;
        }

        /// <summary>
        /// Shared instance; the private setters stop code outside the class from changing it
        /// through the properties.
        /// </summary>
        public static readonly RegularityRegularValueEventArgs NotSet = new RegularityRegularValueEventArgs();

        [DataMember, ProtoMember(1)]
        public AssignerRegularity Regularity { get; private set; }

        [DataMember, ProtoMember(2)]
        public int Regular { get; private set; }

        public override string ToString() {
            return base.ToString() + " " + Regularity.ToString() + " " + Regular.ToString();
        }

        public override string ToDisplayString() {
            // Regular is padded to three digits: regular 5 shows as the regularity label followed
            // by "005".
            return String.Format("{0} {1:000}", AssignerRegularityHelper.Label(Regularity), Regular);
        }

        public RegularAndRegularity RegularAndRegularity {
            // Builds a new pair on each read, so the result is not cached and compares to other
            // pairs by value.
            get { return new RegularAndRegularity(Regularity, Regular); }
        }

        public bool Equals(RegularityRegularValueEventArgs other) {
            if (other == null) {
                return false;
            }
            if (ReferenceEquals(this, other)) {
                return true;
            }

            // Exact type match, so a subclass instance with the same pair is not equal.
            if (other.GetType() != GetType()) {
                return false;
            }

            return Regularity == other.Regularity && Regular == other.Regular;
        }

        public override bool Equals(object obj) {
            return Equals(obj as RegularityRegularValueEventArgs);
        }

        public override int GetHashCode() {
            // Regularity goes into the upper 16 bits and Regular is XORed into the lower bits.
            // Example: regularity number 2 with regular 5 gives 131072 ^ 5 = 131077.
            return (Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) << 16) ^ Regular;
        }
    }
}
