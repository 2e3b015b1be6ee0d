namespace PRIRORA.NetworkTypes
{
    /// <summary>Turns a project item's memento into the bytes stored in the project, and back.</summary>
    public interface IMementoSerializer
    {
        /// <summary>The scheme written into the item's data header.</summary>
        MementoSerializationScheme Scheme { get; }

        byte[] Serialize(ProjectItemMemento theMemento);

        ProjectItemMemento Deserialize(byte[] data);
    }

    /// <summary>Picks the scheme to read an item's stored data with, from the data's major version.</summary>
    public delegate MementoSerializationScheme SerializationSchemeDelegate(int majorVersion);
}
