using System.Runtime.Serialization;
using ProtoBuf;

namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// One project item's saved data (Memento, null for an item that saves none) with the item's
    /// name, file name and the data version it was written in.
    /// </summary>
    [DataContract, ProtoContract]
    public class ProjectItemMemento
    {
        /// <summary>For the protobuf serializer.</summary>
        private ProjectItemMemento()
        {
        }

        public ProjectItemMemento(ProjectMemento memento, string name, string filename, int mementoMajorVersion, int mementoMinorVersion, bool unsavedData)
        {
            Memento = memento;
            Name = name;
            Filename = filename;
            MementoMajorVersion = mementoMajorVersion;
            MementoMinorVersion = mementoMinorVersion;
            UnsavedData = unsavedData;
        }

        [DataMember, ProtoMember(1)] public ProjectMemento Memento { get; private set; }
        [DataMember, ProtoMember(2)] public string Name { get; private set; }
        [DataMember, ProtoMember(3)] public string Filename { get; private set; }
        [DataMember, ProtoMember(4)] public int MementoMajorVersion { get; private set; }
        [DataMember, ProtoMember(5)] public int MementoMinorVersion { get; private set; }
        /// <summary>Whether the item held unsaved data when it was saved.</summary>
        [DataMember, ProtoMember(6)] public bool UnsavedData { get; private set; }
    }
}
