/*
 * Holds a ProjectMetadata object and persists it as XML in a file named Info.xml inside the given
 * directory. Save and load are explicit interface members, so they are reachable only through an
 * IPerformsFileSystemOperations reference. Loading replaces Metadata with the deserialized object.
 */
using System.IO;
using System.Security.AccessControl;
using PRIRORA.UtilsLib;

namespace PRIRORA.ProjectLib
{
    public class XmlMetadataWrapper : MetadataWrapper, IPerformsFileSystemOperations
    {
        #region Private Fields
        private ProjectMetadata _metadata;
        #endregion

        #region Public Properties

        public ProjectMetadata Metadata { get { return _metadata; } set { _metadata = value; } }

        #endregion

        public XmlMetadataWrapper()
        {
        }

        public override string FileName { get { return @"Info.xml"; } }

        public override ProjectMetadata GetMetadata()
        {
            return Metadata;
        }

        #region IPerformsFileSystemOperations Members

        void IPerformsFileSystemOperations.SaveToFileSystem(string path)
        {
            // Joins the directory with FileName, for example path\Info.xml.
            FileSerializableObject<ProjectMetadata>.SerializeViaXmlSerializer(Metadata, Path.Combine(path, FileName));
        }

        void IPerformsFileSystemOperations.LoadFromFileSystem(string path)
        {
            Metadata = FileSerializableObject<ProjectMetadata>.DeserializeViaXmlSerializer(Path.Combine(path, FileName));
        }

        public string ItemDetails()
        {
            return FileName;
        }

        #endregion

        public override string ToString()
        {
            // Metadata must be set, either directly or by loading, before this is called.
            return Metadata.ToString();
        }
    }
}
