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

        /// <summary>The names of the registered items that are not indexed child items.</summary>
        IEnumerable<string> GetPermanentProjectItemsNames();

        /// <summary>Loads stored data (header and body) into the named item; null data clears it.</summary>
        void LoadProjectItem(string projectItemName, byte[] projectItemWithData);

        void WaitForLoadCompletion(string projectItemName);

        /// <summary>Checks that the item can load stored data of the version in the data's header; throws when it cannot.</summary>
        void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes);

        /// <summary>The named item's data with its header, or null when there is none to save.</summary>
        byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode mode);

        void ClearProjectItem(string projectItemName);

        void SafeShutdownProjectItem(string projectItemName);

        void WaitForSafeShutdownCompletion(string projectItemName);

        /// <summary>Tells the client the server's mode for it is about to change.</summary>
        void NotifyCommandModeChange(CommandMode mode);

        void SetInteractiveGcMode();

        void SetLowLatencyGcMode();

        void ClearUnsavedStatusFlag(string projectItemName);

        bool GetUnsavedStatus(string projectItemName);

        /// <summary>The status of every item; mergeRequests folds in pending indexed item adds and removes.</summary>
        IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests);

        /// <summary>Waits up to maxWaitTime for the client's initial restore; false on timeout.</summary>
        bool WaitForInitialClientRestore(TimeSpan maxWaitTime);
    }
}
