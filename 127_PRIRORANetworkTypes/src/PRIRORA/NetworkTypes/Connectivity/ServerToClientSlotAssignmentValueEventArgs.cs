using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.Connectivity
{
    /// <summary>A remote client's slot applied or removed, as a server tells its displays (038).</summary>
    [DataContract, ProtoContract]
    public class ServerToClientSlotAssignmentValueEventArgs : ValueEventArgs
    {
        public ServerToClientSlotAssignmentValueEventArgs() { }

        public ServerToClientSlotAssignmentValueEventArgs(SlotAssignmentCommand command, int slot)
        {
            Command = command;
            Slot = slot;
        }

        [DataMember, ProtoMember(1)] public SlotAssignmentCommand Command { get; private set; }
        [DataMember, ProtoMember(2)] public int Slot { get; private set; }

        public override string ToString()
        {
            return Command + " slot " + Slot;
        }
    }
}
