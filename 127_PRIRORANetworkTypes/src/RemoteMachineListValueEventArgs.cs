/*
 * Event data carrying a list of remote machine descriptions, whose elements may be any registered
 * subtype of the abstract base.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class RemoteMachineListValueEventArgs : ValueEventArgs
    {
        public RemoteMachineListValueEventArgs(List<RemoteMachineData> datas)
        {
            MachineDatas = datas;
        }

        public RemoteMachineListValueEventArgs()
        {
            // Gives an empty list when built without arguments, whereas the list constructor
            // stores the given reference as is.
            MachineDatas = new List<RemoteMachineData>();
        }

        [DataMember]
        [ProtoMember(1)]
        public List<RemoteMachineData> MachineDatas { get; set; }
    }
}
