/*
 * Common metadata for files in the system, and the base type through which six subclasses for
 * presets, HTML, CSV and offline configuration files are serialized. The ProtoInclude tags let
 * protobuf-net write the concrete subclass, and the KnownType attributes do the same for the
 * DataContract serializer; each subclass appears in both lists. The constructor sets every string
 * to "" so that Equals, GetHashCode and ToString work on a fresh instance. Equality compares only
 * these base fields, using ordinal string comparison.
 */
using System;
using System.Runtime.Serialization;
using ProtoBuf;


namespace PRIRORA.NetworkTypes {
    /// <summary>
    /// Contains and interprets PRIRORA file metadata information.
    /// </summary>
    [DataContract]
    [ProtoContract]
    [KnownType(typeof(FxSlotPresetFileMetadata))]
    [ProtoInclude(100, typeof(PathPresetFileMetadata))]
    [ProtoInclude(101, typeof(FxSlotPresetFileMetadata))]
    [KnownType(typeof(HtmlFileMetadata))]

    [ProtoInclude(103, typeof(CsvFileMetadata))]
    [KnownType(typeof(FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata))]
    [KnownType(typeof(CsvFileMetadata))]

    [KnownType(typeof(PathPresetFileMetadata))]

    [ProtoInclude(104, typeof(HtmlFileMetadata))]
    [KnownType(typeof(FxRackSlotPresetFileMetadata))]


    [ProtoInclude(102, typeof(FxRackSlotPresetFileMetadata))]
    [ProtoInclude(105, typeof(FileAssignerArgs.Display.Metadata.OfflineConfigFileMetadata))]
    public class FileMetadata {
        // ctors
        public FileMetadata() {
            DisplayName = "";
            Notes = "";
            Product = ProductFamily.Unknown;
            ModelStr = "";
            SampleRateStr = "";
            ModTime = "";
            SystemInfo = "";
            DataVersionInfo = "";
            SystemVersionInfo = "";
        }


        // public props
        [DataMember]
        [ProtoMember(1)]
        public string DisplayName { get; set; }
      
      
        [DataMember]
        [ProtoMember(2)]
        public ProductFamily Product { get; set; }

       
        [DataMember]
        [ProtoMember(3)]
        public string Notes { get; set; }

        
        [DataMember]
        [ProtoMember(4)]
        public string ModelStr { get; set; }


        [DataMember]
        [ProtoMember(5)]
        public string SampleRateStr { get; set; }


        [DataMember]
        [ProtoMember(6)]
        public string ModTime { get; set; }


        [DataMember]
        [ProtoMember(7)]
        public string SystemInfo { get; set; }

        
        [DataMember]
        [ProtoMember(8)]
        public string DataVersionInfo { get; set; }


        [DataMember]
        [ProtoMember(9)]
        public string SystemVersionInfo { get; set; }


        [DataMember]
        [ProtoMember(10)]
        public bool IsSystemTemplateItem { get; set; }


        public override bool Equals(object obj) {
            if (obj == null) {
                return false;
            }

            if (ReferenceEquals(this, obj)) {
                return true;
            }

            // An exact type match is required, so a base instance never equals a subclass instance
            // through this overload, even when their base fields are identical.
            if (obj.GetType() != GetType()) {
                return false;
            }

            return Equals((FileMetadata)obj);
        }


        /// <summary>
        /// Expects a non-null other, which it dereferences. Subclass fields are not compared, so
        /// two CsvFileMetadata objects with equal base fields but different CSV data count as equal
        /// here.
        /// </summary>
        public bool Equals(FileMetadata other) {
            return string.Equals(DisplayName, other.DisplayName, StringComparison.Ordinal) && Product.Equals(other.Product) && string.Equals(Notes, other.Notes, StringComparison.Ordinal) &&
                   string.Equals(ModelStr, other.ModelStr, StringComparison.Ordinal) && string.Equals(SampleRateStr, other.SampleRateStr, StringComparison.Ordinal) &&
                   string.Equals(ModTime, other.ModTime, StringComparison.Ordinal) && string.Equals(SystemInfo, other.SystemInfo, StringComparison.Ordinal) &&
                   string.Equals(DataVersionInfo, other.DataVersionInfo, StringComparison.Ordinal) &&
                   string.Equals(SystemVersionInfo, other.SystemVersionInfo, StringComparison.Ordinal) && Equals(IsSystemTemplateItem, other.IsSystemTemplateItem);
        }

        public override int GetHashCode() {
            // Hashing only DisplayName keeps equal objects on equal hashes; if DisplayName is set
            // to null, this throws.
            return DisplayName.GetHashCode();
        }


        public override string ToString() {
            return string.Format("Product:{0}, Info:{1}, System:{2},  Data:{3}, Write time:{4}", Product, SystemInfo, SystemVersionInfo, DataVersionInfo, ModTime);
        }


        // nested enum type
        public enum ProductFamily {
            /// <summary>
            /// protobuf-net writes these numbers, and Unknown = 0 is also the value an unset field
            /// takes.
            /// </summary>
            Unknown = 0, Live = 1, Broadcast = 2
        }
    }
}
