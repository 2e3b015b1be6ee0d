/*
 * Settings payload for a GPI input event source, carrying the input action and an inverted flag on
 * top of the shared source settings.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class GpiEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private GpiInputAction m_action;
        [ProtoMember(2)]
        [DataMember]
        private bool m_inverted;

        /// <summary>
        /// Forwards both the ignore-status and source-is-tally flags, leaving switch-follows-tally
        /// false. The two fields are not readonly, but nothing here writes them after construction.
        /// </summary>
        public GpiEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId, bool isEnabled,
                        bool state, GpiInputAction action, bool inverted, bool sourceStatusIsIgnored, bool sourceIsEventTally) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state,
                        sourceStatusIsIgnored: sourceStatusIsIgnored, sourceIsEventTally: sourceIsEventTally) {
            this.m_action = action;
            this.m_inverted = inverted;
        }

        public GpiEventSourceSettingsValueEventArgs()
            :
            base() {
        }


        public override string SettingsClassName {
            get {
                return "GpiEventSourceSettings";
            }
        }

        public GpiInputAction Action {
            get {
                return this.m_action;
            }
        }

        public bool Inverted {
            get {
                return this.m_inverted;
            }
        }
    }
}
