using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using PRIRORA.NetworkTypes.Project.Commands;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>One client that a project command acts on.</summary>
    [DataContract, ProtoContract]
    public class ClientParticipantData
    {
        [DataMember, ProtoMember(1)] public ComponentType AppComponentType { get; set; }
        [DataMember, ProtoMember(2)] public int Index { get; set; }
        [DataMember, ProtoMember(3)] public string IpAddress { get; set; }
        [DataMember, ProtoMember(4)] public string NetworkGroupName { get; set; }
        [DataMember, ProtoMember(5)] public string MachineName { get; set; }

        public override bool Equals(object obj)
        {
            return obj is ClientParticipantData o && o.AppComponentType == AppComponentType && o.Index == Index &&
                   o.IpAddress == IpAddress && o.NetworkGroupName == NetworkGroupName && o.MachineName == MachineName;
        }

        public override int GetHashCode()
        {
            return (int)AppComponentType ^ Index;
        }
    }

    /// <summary>The project command in hand: its type, the clients it acts on and whether it is executing.</summary>
    [DataContract, ProtoContract]
    public class CommandDetailsValueEventArgs : ValueEventArgs
    {
        public CommandDetailsValueEventArgs()
        {
            Clients = new List<ClientParticipantData>();
        }

        public CommandDetailsValueEventArgs(CommandDetailsValueEventArgs other)
        {
            CmdType = other.CmdType;
            Clients = new List<ClientParticipantData>(other.Clients);
            IsCmdExecuting = other.IsCmdExecuting;
        }

        [DataMember, ProtoMember(1)] public CommandType CmdType { get; set; }
        [DataMember, ProtoMember(2)] public List<ClientParticipantData> Clients { get; set; }
        [DataMember, ProtoMember(3)] public bool IsCmdExecuting { get; set; }

        public override bool Equals(object obj)
        {
            return obj is CommandDetailsValueEventArgs o && o.CmdType == CmdType && o.IsCmdExecuting == IsCmdExecuting &&
                   (o.Clients ?? new List<ClientParticipantData>()).SequenceEqual(Clients ?? new List<ClientParticipantData>());
        }

        public override int GetHashCode()
        {
            return CmdType.GetHashCode() ^ IsCmdExecuting.GetHashCode();
        }
    }
}
