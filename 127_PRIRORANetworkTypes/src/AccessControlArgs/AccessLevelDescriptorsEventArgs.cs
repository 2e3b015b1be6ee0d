/*
 * Carries a collection of access level descriptors. The parameterless constructor starts with an
 * empty ObservableCollection, while the other keeps the caller's collection, so later changes to
 * it show through the event data.
 */
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes.AccessControlArgs
{
    [ProtoContract]
    [DataContract]
    public class AccessLevelDescriptorsEventArgs : ValueEventArgs
    {
        public AccessLevelDescriptorsEventArgs(ObservableCollection<AccessLevelDescriptor> accessLevels)
        {
            AccessLevels = accessLevels;
        }

        public AccessLevelDescriptorsEventArgs()
        {
            AccessLevels = new ObservableCollection<AccessLevelDescriptor>();
        }

        [ProtoMember(1)]
        [DataMember]
        public ObservableCollection<AccessLevelDescriptor> AccessLevels{get; set;}
    }
}
