using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes;
using System.Runtime.Serialization.Json;

namespace Project
{
    /// <summary>
    /// ListData class that cannot have child ListData classes
    /// </summary>
    internal class TextFileSerializerPaneEditor
    {
        /// <summary>
        /// The project item this data belongs to
        /// </summary>
        private IProjectItem wrapperToken = null;

        /// <summary>
        /// Per-instance serialization scheme
        /// </summary>
        private List<IMementoSerializer> rootWindow = null;
        /// <summary>
        /// Default serialization scheme for messages sent over the command protocol
        /// </summary>
        private MementoSerializationScheme outputToken;
        /// <summary>
        /// Per-instance serialization scheme callback delegate
        /// </summary>
        private SerializationSchemeDelegate queryEnabled;

        /// <summary>
        /// True if this has no backing memento to be read from or saved to
        /// </summary>
        private bool dataInstance = false;

        /// <summary>
        /// Constructor takes the project item this data belongs to.
        /// </summary>
        /// <param name="attachRoot"></param>
        public TextFileSerializerPaneEditor(IProjectItem attachRoot)
        {
            // Item is set once here; its setter is private, so the owning project item cannot
            // change after construction.
            Item = attachRoot;
            // Serializers starts as an empty list, not null, so callers can add to it at once.
            Serializers = new List<IMementoSerializer>();
            // New items default to having backing data; set DatalessItem only when no memento
            // should be read or written.
            DatalessItem = false;
        }
        /// <summary>
        /// Provides the project item this data belongs to
        /// </summary>
        public IProjectItem Item
        {
            get
            {
                return wrapperToken;
            }
            private set
            {
                wrapperToken = value;
            }
        }

        /// <summary>
        /// If the name of this item matches the argument, returns the item. If name doesn't match, returns null
        /// </summary>
        /// <param name="searchValue"></param>
        /// <returns></returns>
        public virtual IProjectItem ViewMemory(string searchValue)
        {
            // Only an exact, case sensitive name match returns the item; otherwise the result is
            // null, and callers must handle that.
            return Item.Name() == searchValue ? Item : null;
        }

        /// <summary>
        /// Method used when sending whole database state to a client AND when saving database to a file
        /// Always writes the full serialization of the data of this item,
        /// Sends an ItemStatus even if the client does not know about it
        /// </summary>
        /// <returns>ItemStatus array of full serialization, but of type Lightweight, to be appended to a database XML file</returns>
        public virtual IEnumerable<ItemStatusData> FindAspect()
        {
            // A plain item always reports exactly one status, for itself, typed as Data.
            return new List<ItemStatusData>
            {
                AttachToolbox(Item, ProjectItemType.Data)
            };
        }

        /// <summary>
        /// This holds the list of all serializers on this automation item.
        /// </summary>
        public List<IMementoSerializer> Serializers
        {
            get
            {
                return rootWindow;
            }
            set
            {
                rootWindow = value;
            }
        }
        /// <summary>
        /// This provides the scheme to serialize data of this item unless requested otherwise.
        /// </summary>
        public MementoSerializationScheme DefaultSerializationScheme
        {
            get
            {
                return outputToken;
            }
            set
            {
                outputToken = value;
            }
        }
        /// <summary>
        /// This delegate holds the callback function for determining serialization schemes.
        /// This property may return null if no callback is set.
        /// </summary>
        public SerializationSchemeDelegate SerializationSchemeCallback
        {
            get
            {
                // Null when no callback has been assigned.
                return queryEnabled;
            }
            set
            {
                queryEnabled = value;
            }
        }
        /// <summary>
        /// Used when this IProjectItem is used when a dataless item is needed with a valid project item Item
        /// </summary>
        public bool DatalessItem
        {
            get
            {
                return dataInstance;
            }
            set
            {
                dataInstance = value;
            }
        }

        protected ItemStatusData AttachToolbox(IProjectItem valuesDisposed, ProjectItemType currentPath)
        {
            // ClientName is left empty, and the status is derived only from the item's unsaved
            // flag: UnsavedChanges when it is set, otherwise Saved.
            return new ItemStatusData
            {
                ClientName = "", // Not relevant
                ItemName = valuesDisposed.Name(),
                ItemType = currentPath,
                ModStatus = valuesDisposed.UnsavedData() ? ModificationStatus.UnsavedChanges : ModificationStatus.Saved
            };
        }
    }
}
