using System.IO;

namespace PRIRORA.ProjectLib
{
    /// <summary> Archive notes wrapper which provides a (de)serialization interface. </summary>
    public class ArchiveNotesWrapper : WorkElementData, IPerformsFileSystemOperations
    {
        private ArchiveNotes notes;

        /// <summary> Gets or sets the notes object. </summary>
        /// <value> The archive notes. </value>
        public ArchiveNotes Notes
        {
            get { return notes; }
            set { notes = value; }
        }

        /// <summary> Saves the data contained in the current instance to the File system. </summary>
        /// <param name="path"> Full pathname of the file. </param>
        public void SaveToFileSystem(string path)
        {
            // Always writes the fixed file name inside the given directory, for example
            // "show\Notes.xml".
            UtilsLib.FileSerializableObject<ArchiveNotes>.SerializeViaXmlSerializer(Notes, Path.Combine(path, ItemDetails()));
        }

        /// <summary> Loads data from file system. </summary>
        /// <param name="path"> Full pathname of the data. </param>
        public void LoadFromFileSystem(string path)
        {
            // Replaces Notes with whatever is deserialized from that same file.
            Notes = UtilsLib.FileSerializableObject<ArchiveNotes>.DeserializeViaXmlSerializer(Path.Combine(path, ItemDetails()));
        }

        /// <summary> Accesses the location of the on-disk data. </summary>
        /// <returns> A string containing the path for the specified item. </returns>
        public string ItemDetails()
        {
            return "Notes.xml";
        }
    }
}
