/*
 * Event payload carrying a list of per-drive capacity and free-space entries. The list constructor
 * stores the given list itself rather than a copy, so later changes to that list show through. The
 * parameterless constructor gives the serializers an empty list to fill.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class DriveSpaceInfoValueEventArgs : ValueEventArgs {
        public DriveSpaceInfoValueEventArgs(List<DriveSpaceInfo> infos) {
            DriveSpaceInfos = infos;
        }


        public DriveSpaceInfoValueEventArgs(){
            DriveSpaceInfos = new List<DriveSpaceInfo>();
        }


        // props
        [DataMember, ProtoMember(1)]
        public List<DriveSpaceInfo> DriveSpaceInfos { get; private set; }


        // nested class definition
        [DataContract, ProtoContract]
        public class DriveSpaceInfo {
            // ctors
            public DriveSpaceInfo(){}


            // properties
            [DataMember, ProtoMember(1)]
            public string DriveName { get; set; }


            /// <summary>
            /// Capacity and available space are stored as given, with no unit conversion here.
            /// </summary>
            [DataMember, ProtoMember(2)]
            public long DriveCapacity { get; set; }


            [DataMember, ProtoMember(3)]
            public long DriveAvailableSpace { get; set; }
        }
    }
}
