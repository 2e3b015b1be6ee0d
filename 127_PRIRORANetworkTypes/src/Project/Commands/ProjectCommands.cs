/*
 * Pairs a numeric command id with a CommandType and sends a list of these pairs as one value-event
 * payload.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.Project.Commands
{
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class CommandInfo
    {
        public CommandInfo(int id, CommandType type)
        {
            CmdId = id;
            CmdType = type;
        }
        public CommandInfo() { }
        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public int CmdId { get; set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public CommandType CmdType { get; set; }
    }
    [DataContract]
    [ProtoBuf.ProtoContract]
    public class ServerCommandInfoListValueEventArgs : ValueEventArgs
    {
        /// <summary>
        /// Stores the given list reference as is, null included; the parameterless constructor
        /// starts with an empty list instead.
        /// </summary>
        public ServerCommandInfoListValueEventArgs(List<CommandInfo> cmdInfos)
        {
            CommandInfoList = cmdInfos;
        }

        public ServerCommandInfoListValueEventArgs()
        {
            CommandInfoList = new List<CommandInfo>();
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<CommandInfo> CommandInfoList { get; set; }
    }
}
