/*
 * Settings payload for a MIDI event source, holding a MidiMessage plus a respond-to-all-channels
 * flag and a pulse-fire flag.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;
using PRIRORA.NetworkTypes.MidiLib;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class MidiEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        /// <summary>
        /// Serialized as nested member 1; the constructor stores it without any check.
        /// </summary>
        [ProtoMember(1)]
        [DataMember]
        private readonly MidiMessage m_message;
        [ProtoMember(2)]
        [DataMember]
        private readonly bool m_respondToAllChannels;
        [ProtoMember(3)]
        [DataMember]
        private readonly bool m_pulseFire;

        /// <summary>
        /// The only source settings constructor here that forwards a creation type. It is passed
        /// positionally into the base's creation-type slot and defaults to
        /// ModuleCreationType.Unknown, the same default the base uses, so callers that omit it
        /// match the other subtypes. Both ignore-status and source-is-tally flags are forwarded.
        /// </summary>
        public MidiEventSourceSettingsValueEventArgs(int eventRoutingId, int sourceRoutingId,
                                    bool isEnabled, bool state, MidiMessage message, bool respondToAllChannels, bool pulseFire, bool sourceStatusIsIgnored, bool sourceIsEventTally,
                                    ModuleCreationType creationType = ModuleCreationType.Unknown) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state, creationType,
                     sourceStatusIsIgnored: sourceStatusIsIgnored, sourceIsEventTally: sourceIsEventTally) {

            this.m_message = message;
            this.m_respondToAllChannels = respondToAllChannels;
            this.m_pulseFire = pulseFire;

        }
        public MidiEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public override string SettingsClassName {
            get {
                return "MidiEventSourceSettings";
            }
        }

        public MidiMessage Message {
            get {
                return this.m_message;
            }
        }

        public bool RespondToAllChannels {
            get {
                return this.m_respondToAllChannels;
            }
        }

        public bool PulseFire {
            get {
                return this.m_pulseFire;
            }
        }
    }
}
