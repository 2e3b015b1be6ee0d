/*
 * File metadata for an offline configuration file; it adds the client's type and name to the
 * FileMetadata base as members 1 and 2.
 */
using ProtoBuf;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes.FileAssignerArgs.Display.Metadata
{
    [ProtoContract]
    [DataContract]
    public class OfflineConfigFileMetadata : FileMetadata
    {
        public OfflineConfigFileMetadata()
        {
        }

        [DataMember]
        [ProtoMember(1)]
        public ClientDataType ClientType { get; set; }

        [ProtoMember(2)]
        [DataMember]
        public string ClientName { get; set; }
    }
}
