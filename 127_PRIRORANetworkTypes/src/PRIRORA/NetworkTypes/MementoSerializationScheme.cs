namespace PRIRORA.NetworkTypes
{
    /// <summary>How a project item's memento is written into the project.</summary>
    public enum MementoSerializationScheme
    {
        /// <summary>Data contract serialization, LZ4 compressed (the event manager, 069, names it in full).</summary>
        DataContractBinaryLz4Compressed,

        /// <summary>protobuf-net serialization with the item's own type model.</summary>
        ProtoBuf,

        /// <summary>Raw data of a version 1 show file, stored as it was read.</summary>
        BinaryV1,
        // Named by the project client (081) and generic storage (090).
        Lz4Compressed = DataContractBinaryLz4Compressed,
        // Named by the graphics assigner (092).
        DataContractSerialization = DataContractBinaryLz4Compressed,
        NotSpecified = DataContractBinaryLz4Compressed,
        ProgObjectFlag = DataContractBinaryLz4Compressed,
        Xml = DataContractBinaryLz4Compressed,
    }
}
