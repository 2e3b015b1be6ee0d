/*
 * Carries a list of access level definitions as event data. The list constructor keeps the
 * caller's list reference, and the parameterless one starts with an empty list so
 * AccessControlLevels is not null.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    [DataContract]
    public class AccessControlLevelEventArgs : ValueEventArgs
    {
        public AccessControlLevelEventArgs(List<AccessControlLevelValues> accessLevels)
        {
            AccessControlLevels = accessLevels;
        }

        public AccessControlLevelEventArgs()
        {
            AccessControlLevels = new List<AccessControlLevelValues>();
        }

        [ProtoMember(1)]
        [DataMember()]
        public List<AccessControlLevelValues> AccessControlLevels { get; private set; }
    }
}
