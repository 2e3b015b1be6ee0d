/*
 * Serializable event payload that carries one automation action type under protobuf tag 1.
 * ToString wraps it in an "Automation Action" label. The parameterless constructor leaves
 * ActionType at its default enum value.
 */
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.LogitonixAssignerArgs {
    [DataContract, ProtoContract]
    public class AutomationActionEventArgs : ValueEventArgs {

        public AutomationActionEventArgs() { }

        public AutomationActionEventArgs(AutomationActionType actionType) {
            ActionType = actionType;
        }

        [DataMember, ProtoMember(1)]
        public AutomationActionType ActionType { get; set; }

        public override string ToString() {
            return $"Automation Action [AutomationActionType {ActionType}]";
        }
    }
}
