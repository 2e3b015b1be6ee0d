/*
 * Holds the regularities allowed for a prepare step. Any sequence passed in is stored as an array,
 * because that is what the serializers write as member 1.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class RegularityRegularPrepareEventArgs : PrepareEventArgs {
        [DataMember, ProtoMember(1)]
        private AssignerRegularity[] m_validRegularities;

        public RegularityRegularPrepareEventArgs() {
            // By default there is no set at all, which is distinct from an empty set; the getter
            // returns the null unchanged.
            m_validRegularities = null;
        }

        /// <summary>
        /// Get/set all the valid regularities
        /// </summary>
        public IEnumerable<AssignerRegularity> ValidRegularities {
            get {
                return m_validRegularities;
            }

            set {
                // store internally as an array so that it is serializable
                if (value == null) {
                    m_validRegularities = null;
                    return;
                }

                // ToArray takes a snapshot, so later changes to the source sequence are not seen.
                // The getter hands back this same array.
                m_validRegularities = value.ToArray();
            }
        }
    }
}
