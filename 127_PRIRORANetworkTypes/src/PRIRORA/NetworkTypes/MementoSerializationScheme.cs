namespace PRIRORA.NetworkTypes
{
    /// <summary>How a project item's memento is written into the project.</summary>
    public enum MementoSerializationScheme
    {
        /// <summary>Data contract serialization, LZ4 compressed.</summary>
        Lz4Compressed,

        /// <summary>protobuf-net serialization with the item's own type model.</summary>
        ProtoBuf,

        /// <summary>Raw data of a version 1 show file, stored as it was read.</summary>
        BinaryV1,
        // Named by the graphics assigner (092).
        DataContractSerialization = Lz4Compressed,
        NotSpecified = Lz4Compressed,
        ProgObjectFlag = Lz4Compressed,
        Xml = Lz4Compressed,
    }
}
