/*
 * Adds to an integer list value the regularity that the list is expressed in, and shows that
 * regularity in front of the list in its text forms.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class RegularityIntListValueEventArgs : IntListValueEventArgs {
        [DataMember, ProtoMember(1)]
        private AssignerRegularity m_representedRegularityValue; // Regularity corresponding to index 1.

        public RegularityIntListValueEventArgs() : base() {
        }

        public AssignerRegularity RepresentedRegularityValue {
            get { return m_representedRegularityValue; }
            set { m_representedRegularityValue = value; }
        }

        public override string ToString() {
            return base.ToString() + " " + m_representedRegularityValue.ToString();
        }

        public override string ToDisplayString() {
            // The display form is the regularity name, a colon and a space, then the base list's
            // own display text.
            return m_representedRegularityValue.ToString() + ": " + base.ToDisplayString();
        }
    }
}
