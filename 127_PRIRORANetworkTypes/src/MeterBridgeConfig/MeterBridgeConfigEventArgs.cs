/*
 * Wraps either a whole meter bridge configuration or a single bay configuration as a serializable
 * event payload. Each holds one object under protobuf tag 1, and the parameterless constructors
 * leave that object null.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.MeterBridgeConfig {
    [DataContract, ProtoContract]
    public class MbConfigValueEventArgs : ValueEventArgs {

        public MbConfigValueEventArgs() { }
        public MbConfigValueEventArgs(MeterBridgeConfiguration config) {
            MeterConfig = config;
        }

        [ProtoMember(1), DataMember] public MeterBridgeConfiguration MeterConfig { get; set; }
    }

    [DataContract, ProtoContract]
    public class MbBayConfigValueEventArgs : ValueEventArgs {

        public MbBayConfigValueEventArgs() { }
        public MbBayConfigValueEventArgs(BayConfig config) {
            BayConfig = config;
        }

        [ProtoMember(1), DataMember] public BayConfig BayConfig { get; set; }
    }

}
