namespace PRIRORA.NetworkTypes
{
    /// <summary>How a project item's memento is written into the project.</summary>
    public enum MementoSerializationScheme
    {
        /// <summary>Data contract serialization, LZ4 compressed.</summary>
        Lz4Compressed,
    }
}
