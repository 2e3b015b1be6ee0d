using System.IO;
using System.Linq;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// version 1.x version of XmlProjectMetadataSerialize
    /// </summary>
    public class LegacyProjectMetadataWrapper : MetadataWrapper, IPerformsFileSystemOperations
    {

        /// <summary>
        /// </summary>
        public LegacyProjectMetadataWrapper ()
        {}

        /// <summary>
        /// Fully deserialized internal data
        /// </summary>
        public ProjectInfo Metadata {get;set;}

        void IPerformsFileSystemOperations.SaveToFileSystem (string directoryPath)
        {
            // Writes to the same file name that LoadFromFileSystem reads and then deletes.
            FileSerializableObject<ProjectInfo>.SerializeViaBinaryFormatter(
                this.Metadata
                , Path.Combine(directoryPath, this.FileName));
        }

        void IPerformsFileSystemOperations.LoadFromFileSystem(string directoryPath)
        {
            // From here this variable holds the full file path, not the directory.
            directoryPath = Path.Combine(directoryPath, this.FileName);

            // The binder decides how type names stored in the file are resolved during
            // deserialization.
            var binder = new LegacyMetadataSerializationBinder();

            this.Metadata= FileSerializableObject<ProjectInfo>.DeserializeViaBinaryFormatter(directoryPath, binder);
            // The legacy file is deleted right after it is read; if deserialization throws, the
            // delete is skipped and the file stays.
            System.IO.File.Delete(directoryPath);
        }

        /// <summary>
        /// Gets the details of this
        /// </summary>
        /// <returns>A string with file name goes here </returns>
        public string ItemDetails()
        {
            return this.FileName; 
        }

        /// <summary>
        /// Location this info is saved in.
        /// </summary>
        public override string FileName
        {
            get { return "Clients.dat"; }
        }

        /// <summary>
        /// Gets generic metadata from this metadata.
        /// </summary>
        /// <returns></returns>
        public override ProjectMetadata GetMetadata()
        {
            // Nothing loaded or assigned yields null instead of a conversion.
            if (this.Metadata == null)
                return null;
            return MetadataUtils.ReadNewFromLegacy(this.Metadata);
        }

        /// <summary>
        /// Calls tostring on legacy data
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            return this.Metadata.ToString();
        }
    }
}
