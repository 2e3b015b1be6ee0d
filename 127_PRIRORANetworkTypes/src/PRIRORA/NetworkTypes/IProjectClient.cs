using System;
using System.Collections.Generic;

namespace PRIRORA.NetworkTypes
{
    /// <summary>A program's link to the project: the items it saves and loads, and how each is serialized.</summary>
    public interface IProjectClient
    {
        /// <summary>Registers an item; a dataless (load only) item is loaded but saves no data.</summary>
        void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false);

        /// <summary>The memento types the item's data holds, for the LZ4-compressed data contract serializer.</summary>
        void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes);
    }
}
