/*
 * Settings payload for a user key event source, carrying only the user key action beyond the
 * shared source settings.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class UserKeyEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private UserKeyAction m_action;

        /// <summary>
        /// Forwards the ignore-status and switch-follows-tally flags. Source-is-tally stays false,
        /// as in the path control subtype and unlike the GPI, MIDI and function ones.
        /// </summary>
        public UserKeyEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId,
                                    bool isEnabled, bool state, UserKeyAction action, bool sourceStatusIsIgnored, bool switchFollowsEventTally) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored, switchFollowsEventTally: switchFollowsEventTally) {
            this.m_action = action;
        }
        public UserKeyEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public override string SettingsClassName {
            get {
                return "UserKeyEventSourceSettings";
            }
        }

        public UserKeyAction Action {
            get {
                return this.m_action;
            }
        }
    }
}
