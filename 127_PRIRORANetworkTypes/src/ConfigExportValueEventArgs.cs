/*
 * Carries an export request as event data: the output format, the target file path and the path
 * data to write. All three are serialized under both protobuf and data-contract attributes and can
 * be set only through the constructor or by a serializer.
 */
using ProtoBuf;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    [DataContract]
    [ProtoContract]
    public class ConfigExportValueEventArgs : ValueEventArgs
    {
        public enum ExportFormatType
        {
            Csv,

            Html
        };

        public ConfigExportValueEventArgs(ExportFormatType formatType, string filePath,
                                          List<PathExportData> exportData)
        {
            FormatType = formatType;
            FilePath = filePath;
            ExportData = exportData;
        }

        /// <summary>
        /// Starts with an empty list rather than null, so a request with no export entries still
        /// has a usable ExportData.
        /// </summary>
        public ConfigExportValueEventArgs()
        {
            ExportData = new List<PathExportData>();
        }

        [ProtoMember(1)]
        [DataMember]
        public ExportFormatType FormatType { get; private set; }

        [DataMember]
        [ProtoMember(2)]
        public string FilePath { get; private set; }

        [ProtoMember(3)]
        [DataMember]
        public List<PathExportData> ExportData { get; private set; }
    }
}
