using System.Runtime.Serialization;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One project item's saved data (Memento, null for an item that saves none) with the item's
    /// name, file name and the data version it was written in.
    /// </summary>
    [DataContract]
    public class ProjectItemMemento
    {
        public ProjectItemMemento(ProjectMemento memento, string name, string filename, int mementoMajorVersion, int mementoMinorVersion, bool unsavedData)
        {
            Memento = memento;
            Name = name;
            Filename = filename;
            MementoMajorVersion = mementoMajorVersion;
            MementoMinorVersion = mementoMinorVersion;
            UnsavedData = unsavedData;
        }

        [DataMember] public ProjectMemento Memento { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string Filename { get; private set; }
        [DataMember] public int MementoMajorVersion { get; private set; }
        [DataMember] public int MementoMinorVersion { get; private set; }
        /// <summary>Whether the item held unsaved data when it was saved.</summary>
        [DataMember] public bool UnsavedData { get; private set; }
    }
}
