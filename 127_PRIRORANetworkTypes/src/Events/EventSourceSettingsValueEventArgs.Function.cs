/*
 * Settings payload for a function-driven event source. The constructor flattens a
 * NetworkFunctionId into five primitive or enum fields, plus a display name and an ignore-regular
 * flag. The FunctionId getter rebuilds the id from those fields, so only the parts are serialized.
 */
using ProtoBuf;
using PRIRORA.NetworkTypes.EventManagement.Display;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Events {
    [ProtoContract()]
    [DataContract()]
    public class FunctionEventSourceSettingsValueEventArgs : EventSourceSettingsValueEventArgs {
        [ProtoMember(1)]
        [DataMember]
        private readonly string m_name = "";
        [ProtoMember(2)]
        [DataMember]
        private readonly AssignerRegularity m_regularity;
        [ProtoMember(3)]
        [DataMember]
        private readonly int m_regular;
        [ProtoMember(4)]
        [DataMember]
        private readonly int m_index;
        [ProtoMember(5)]
        [DataMember]
        private readonly AssignerFunctionLocation m_location;
        [ProtoMember(6)]
        [DataMember]
        private readonly string m_displayName;
        [ProtoMember(7)]
        [DataMember]
        private readonly bool m_ignoreRegular;

        /// <summary>
        /// Passes both the ignore-status and source-is-tally flags to the base, so
        /// switch-follows-tally stays false.
        /// </summary>
        public FunctionEventSourceSettingsValueEventArgs(
                                                int eventRoutingId, int sourceRoutingId, bool isEnabled,
                                                bool state, NetworkFunctionId functionId, string displayName,
                                                bool ignoreRegular, bool sourceStatusIsIgnored, bool sourceIsEventTally) :

                base(eventRoutingId, sourceRoutingId, isEnabled, state, sourceStatusIsIgnored: sourceStatusIsIgnored, sourceIsEventTally: sourceIsEventTally) {
            // A null function id is accepted. The five id fields then keep their initial values
            // (the name its initializer, the rest their zero defaults), while the display name and
            // flag are still set.
            if (functionId != null) {
                this.m_name = functionId.Name;
                this.m_regularity = functionId.Regularity;
                this.m_regular = functionId.Regular;
                this.m_index = functionId.Index;
                this.m_location = functionId.Location;
            }
            this.m_displayName = displayName;
            this.m_ignoreRegular = ignoreRegular;

        }
        public FunctionEventSourceSettingsValueEventArgs()
            :
            base() {
        }

        public override string SettingsClassName {
            get {
                return "FunctionEventSourceSettings";
            }
        }

        /// <summary>
        /// Builds a new NetworkFunctionId on every read, so two reads give separate objects and
        /// changing one leaves the stored fields untouched.
        /// </summary>
        public NetworkFunctionId FunctionId {
            get {
                return new NetworkFunctionId(this.m_name, this.m_regularity, this.m_regular, this.m_index, this.m_location);
            }
        }

        public string DisplayName {
            get {
                return this.m_displayName;
            }
        }
        public bool IgnoreRegular {
            get {
                return this.m_ignoreRegular;
            }
        }

    }


}
