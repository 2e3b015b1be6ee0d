using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// A cue's edit group, as the cue view models (196) build it from a number and read it back;
    /// carried in the messages between processes.
    /// </summary>
    [DataContract, ProtoContract]
    public class CueGroupId
    {
        public CueGroupId()
        {
        }

        public CueGroupId(int groupId)
        {
            GroupId = groupId;
        }

        [DataMember, ProtoMember(1)] public int GroupId { get; set; }

        /// <summary>True when the cue is in an edit group; group 0 is none (015's filters).</summary>
        public bool InGroup => GroupId != 0;
    }
}
