/*
 * Carries lists of offline-configuration commands, each pairing a ClientDataType with a file path,
 * for export and for import. OfflineConfigBrowserEventArgs extends FileNavigatorAssignerArgs with
 * the last imported entries and a list of client data types paired with strings. Each collection
 * starts empty from its constructor, but the public setters allow it to be replaced, null
 * included.
 */
namespace PRIRORA.NetworkTypes.OfflineConfig
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class ExportValueEventArgs : ValueEventArgs
    {
        public ExportValueEventArgs()
        {
            ExportCmdDatas = new List<OfflineConfigCmdData>();
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<OfflineConfigCmdData> ExportCmdDatas { get; set; }

    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class ImportValueEventArgs : ValueEventArgs
    {
        public ImportValueEventArgs()
        {
            ImportCmdDatas = new List<OfflineConfigCmdData>();
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<OfflineConfigCmdData> ImportCmdDatas { get; set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OfflineConfigBrowserEventArgs : FileNavigatorAssignerArgs
    {
        public OfflineConfigBrowserEventArgs()
            : base()
        {
            LastImportData = new List<OfflineConfigCmdData>();
            ClientTypeFileExtensions = new List<System.Tuple<ClientDataType, string>>();
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public List<OfflineConfigCmdData> LastImportData { get; set; }
        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public System.Collections.Generic.List<System.Tuple<ClientDataType, string>> ClientTypeFileExtensions { get; set; }
    }

    [DataContract]
    [ProtoBuf.ProtoContract]
    public class OfflineConfigCmdData
    {
        public OfflineConfigCmdData()
        {
        }

        [DataMember]
        [ProtoBuf.ProtoMember(1)]
        public ClientDataType DataType { get; set; }

        [DataMember]
        [ProtoBuf.ProtoMember(2)]
        public string FilePath { get; set; }

        /// <summary>
        /// Joins type and path with one space, so a null path yields the type followed by a
        /// trailing space.
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0} {1}", this.DataType, this.FilePath);
        }
    }
}
