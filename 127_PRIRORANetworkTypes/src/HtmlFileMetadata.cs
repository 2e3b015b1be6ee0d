/*
 * File metadata for an HTML file, adding only a free-form information string.
 */
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    [ProtoContract]
    [DataContract]
    public class HtmlFileMetadata : FileMetadata {
        // ctors
        public HtmlFileMetadata() { }

        // props
        [DataMember, ProtoMember(1)]
        public string InfoStr { get; set; }
    }
}
