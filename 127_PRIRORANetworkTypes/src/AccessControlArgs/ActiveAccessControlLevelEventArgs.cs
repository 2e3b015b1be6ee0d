/*
 * Pairs an FppIndex with the access level now active for it. The parameterless constructor leaves
 * FppIndex at 0 and ActiveAccessControlLevel null; only the full constructor or deserialization
 * sets the level.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    [DataContract]
    public class ActiveAccessControlLevelEventArgs : ValueEventArgs
    {
        public ActiveAccessControlLevelEventArgs(int fppIndex, AccessControlLevelValues activeLevel)
        {
            FppIndex = fppIndex;
            ActiveAccessControlLevel = activeLevel;
        }

        public ActiveAccessControlLevelEventArgs()
        {
        }

        [ProtoMember(1)]
        [DataMember()]
        public int FppIndex { get; set; }

        [ProtoMember(2)]
        [DataMember()]
        public AccessControlLevelValues ActiveAccessControlLevel { get; private set; }
    }
}
