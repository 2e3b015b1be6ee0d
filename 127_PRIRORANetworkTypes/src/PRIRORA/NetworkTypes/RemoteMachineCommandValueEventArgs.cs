using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A connect, disconnect or attach command for a remote machine, sent to the connectivity function.</summary>
    [DataContract, ProtoContract]
    public class RemoteMachineCommandValueEventArgs : ValueEventArgs
    {
        public RemoteMachineCommandValueEventArgs() { }

        public RemoteMachineCommandValueEventArgs(RemoteMachineCommandData commandData)
        {
            CommandData = commandData;
        }

        [DataMember, ProtoMember(1)]
        public RemoteMachineCommandData CommandData { get; private set; }

        public override string ToString()
        {
            return base.ToString() + " " + CommandData;
        }
    }
}
