/*
 * File metadata for a CSV file that adds its full path, its parsed table and a user information
 * string to the common FileMetadata fields; DataValid reports whether the table is present.
 */
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    [DataContract, ProtoContract]
    public class CsvFileMetadata : FileMetadata  {
        // ctors
        public CsvFileMetadata() { }

        // public props
        [DataMember, ProtoMember(1)]
        public string FullPath { get; set; } 
        
        /// <summary>
        /// The underlying data.
        /// </summary>
        [DataMember, ProtoMember( 2 )]
        public CsvDataArray CsvData { get; set; }
        
        [DataMember, ProtoMember( 3 )]
        public string UserInfoStr { get; set; }


        public bool DataValid { get { return CsvData != null; } }
    }
}
