using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using PRIRORA.NetworkTypes;
using System.Threading;
using ProtoBuf.Meta;
using PRIRORA.UtilsLib;
using PRIRORA.Severity;
using Project;

namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// UDAR Project Client interface.  Basic functions are Load, Save, and Clear, as well as SetReady.
    /// This class implements IProjectClient.
    /// All functions are synchronous.
    /// </summary>
    public class Client : IProjectClient
    {
        /// <summary>
        /// Constructor designating the component type and group for this client
        /// </summary>
        public Client(ComponentType compType, string networkGroup, uint networkIndex, int processId)
        {
            UniqueId = Guid.NewGuid();

            Details = new ClientDetails(compType, ProcessUtil.MachineName, networkGroup, networkIndex, processId);
        }

        #region Private fields

        /// <summary>
        /// m_CriticalSection guards the item registry, the ready state and the load order.
        /// m_SerializationCriticalSection guards only the command mode.
        /// </summary>
        private readonly object m_CriticalSection = new object();
        private readonly object m_SerializationCriticalSection = new object();
        private readonly ProjectItemManager m_InboundUrlQuery = new ProjectItemManager();
        private IEnumerable<string> m_ProjectItemNames = new List<string>();
        private readonly AutoResetEvent m_InitialClientRestoreComplete = new AutoResetEvent(false);
        private bool m_HasClientRestorePointBeenRequested;
        private CommandMode m_LastCommandMode;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("ProjectClient", SourceLevels.Warning);

        #endregion

        #region Private and internal methods

        #region Helper functions

        private void CompleteInitialClientRestore()
        {
            lock (m_CriticalSection)
            {
                // Once the flag is set it stays set, so later waiters return immediately without
                // touching the event.
                if (!m_HasClientRestorePointBeenRequested)
                {
                    m_HasClientRestorePointBeenRequested = true;
                }
            }

            // tell the waiting thread that it can go, now.
            m_InitialClientRestoreComplete.Set();
        }

        private void UpdateSerializationList()
        {
            lock (m_CriticalSection)
            {
                m_InboundUrlQuery.ApplyIndexedItemRequests();
            }
        }

        #endregion

        #region project data handling

        /// <summary>
        /// save and serialize the state of an item's memento
        /// </summary>
        /// <param name="projectItem">Item whose memento is to be saved and serialized</param>
        /// <param name="args">item data object</param>
        /// <returns>serialized saved data</returns>
        private byte[] SaveAndSerializeItemMemento(IProjectItem projectItem, ItemData args)
        {
            ProjectItemMemento projectItemMemento;
            projectItem.Save(out projectItemMemento);

            // This only warns when the item's saved state disagrees with how it was registered
            // (null data for a non-dataless item or the reverse). The save still goes ahead and
            // returns whatever the item produced.
            if ((projectItemMemento == null) != args.DatalessItem)
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "SaveAndSerializeItemMemento: {0} save data for {1} item {2}.",
                    (projectItemMemento == null) ? "null" : "non-null", args.DatalessItem ? "dataless" : "non-dataless", projectItem.Name());
            }

            // serialize the data if it has any
            if (projectItemMemento != null)
            {
                // The serializer is looked up by item name. The scheme written into the header
                // comes from this serializer, and on load that header is what picks the serializer
                // when no scheme callback is registered.
                IMementoSerializer serializer = m_InboundUrlQuery.GetDefaultSerializer(projectItem.Name());
                byte[] toplevelData = serializer.Serialize(projectItemMemento);
                byte[] header = ClientDataHeader.MakeDataHeader(projectItemMemento, serializer.Scheme);
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "SaveAndSerializeItemMemento: using {0} item {1}", serializer.Scheme, projectItem.Name());
                // Header first, then body. DeserializeAndLoadItem skips exactly 256 leading bytes,
                // so the header must stay that length for stored data to read back.
                return header.Concat(toplevelData).ToArray();
            }

            // no data
            return null;
        }

        /// <summary>
        /// Deserializes the rawMemento data and loads it into the item
        /// </summary>
        /// <param name="projectItem">item to load deserialized data into</param>
        /// <param name="rawMemento">byte-serialized (raw) memento to be loaded</param>
        /// <returns>the deserialized memento</returns>
        private ProjectItemMemento DeserializeAndLoadItem(IProjectItem projectItem, byte[] rawMemento)
        {
            if (rawMemento != null)
            {
                IMementoSerializer serializer = GetSerializerForItem(projectItem, rawMemento);

                // get the data minus the header
                IEnumerable<byte> rawData = rawMemento.Skip(256).Take(rawMemento.Length - 256);

                return serializer.Deserialize(rawData.ToArray());
            }

            // no data
            TraceSource.TraceEvent(TraceEventType.Warning, 0, "DeserializeAndLoadItem: null data for item {0}", projectItem.Name());
            return null;
        }

        /// <summary>
        /// Gets the appropriate serializer for the current item.
        /// </summary>
        /// <param name="projectItem">item for which to get the serializer.</param>
        /// <param name="rawMemento">raw, byte-array memento</param>
        /// <returns>serializer for the data</returns>
        private IMementoSerializer GetSerializerForItem(IProjectItem projectItem, byte[] rawMemento)
        {
            MementoSerializationScheme scheme;
            IMementoSerializer serializer;

            IEnumerable<IMementoSerializer> serializers = m_InboundUrlQuery.GetSerializers(projectItem.Name());

            // before anything else, look for a registered serialization scheme callback for the item
            // if there is one, use its scheme.  otherwise, fallback to the scheme in the data header
            SerializationSchemeDelegate schemeCb = m_InboundUrlQuery.GetSerializationSchemeCallback(projectItem);

            if (schemeCb != null)
            {
                int majorVersion = ClientDataHeader.GetMajorVersion(rawMemento);
                scheme = schemeCb(majorVersion);

                serializer = serializers.FirstOrDefault(s => s.Scheme == scheme);
            }
            else
            {
                // If the header scheme can't be read, or no registered serializer matches it, the
                // serializer stays null and the throw below reports it. A missing serializer is
                // never silently skipped.
                serializer = ClientDataHeader.GetSerializationScheme(rawMemento, out scheme) ? 
                             serializers.FirstOrDefault(s => s.Scheme == scheme) : null;
            }

            if (serializer == null)
            {
                // A failed lookup is thrown rather than returning null, so a load never proceeds
                // with a guessed serializer.
                throw new InvalidOperationException("Unknown or unregistered serialization scheme for item " + projectItem.Name());
            }

            TraceSource.TraceEvent(TraceEventType.Verbose, 0,
                                   "GetSerializerForItem: item name '{0}' uses {1}", projectItem.Name(), serializer.Scheme);
            return serializer;
        }

        #endregion

        /// <summary>
        /// associate a new IProjectItem with the list of serializers.
        /// </summary>
        /// <param name="item">IProjectItem to asssociate the serializer with</param>
        /// <param name="serializer">IMementoSerializer that can Save/Load this item</param>
        /// <param name="indexedItem">flag whether this is an indexed item</param>
        private void AddSerializer(IProjectItem item, IMementoSerializer serializer, Boolean indexedItem)
        {
            lock (m_CriticalSection)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "AddSerializer: Adding {0} for {1} item '{2}'",
                                serializer.Scheme, indexedItem ? "indexed" : String.Empty, item.Name());

                // can't add serializers if we're ready
                if (ReadyForLoadOrSave)
                {
                    throw new InvalidOperationException("Cannot add IProjectItem serializer to Client at this time");
                }

                m_InboundUrlQuery.AddSerializer(item, serializer, indexedItem);
            }
        }

        /// <summary>
        /// Gets the item and data from a project name
        /// </summary>
        /// <param name="projectItemName">name of desired project item</param>
        /// <param name="args">output item</param>
        /// <returns></returns>
        private IProjectItem GetProjectItemDataByName(string projectItemName, out ItemData args)
        {
            IProjectItem projectItem = m_InboundUrlQuery.GetProjectItem(projectItemName, out args);

            if ((projectItem == null) || (args == null))
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "GetProjectItemDataByName: Cannot find Project Item " + projectItemName);
            }

            return projectItem;
        }

        private IProjectItem GetProjectItemDataByName(string projectItemName)
        {
            ItemData dataHolder;
            return GetProjectItemDataByName(projectItemName, out dataHolder);
        }

        #endregion

        #region IProjectClient implementation
        #region Events

        /// <summary>
        /// Invoked when this client becomes "ready"
        /// </summary>
        public event EventHandler ReadyStateChanged;

        /// <summary>
        /// Invoked when the command mode changes
        /// </summary>
        public event EventHandler<CommandModeChangedEventArgs> CommandModeChanged;

        #endregion

        #region Client Properties

        /// <summary>
        /// Gets or sets the details about this client
        /// </summary>
        public ClientDetails Details { get; private set; }

        /// <summary>
        /// the unique id of this client, used to locate the client in the cluster.
        /// </summary>
        public Guid UniqueId { get; private set; }

        /// <summary>
        /// client status to notify the project when it can load and save data.
        /// </summary>
        public ClientState CurrentClientState { get; set; }

        /// <summary>
        /// flag when this client is ready for load/save: 
        /// start with everything outside the project being in a "pending" state
        /// </summary>
        public bool ReadyForLoadOrSave
        {
            get
            {
                return CurrentClientState == ClientState.Ready;
            }
        }

        /// <summary>
        /// general command mode
        /// mode commands by Project Server
        /// </summary>
        public CommandMode CurrentCommandMode
        {
            get
            {
                lock (m_SerializationCriticalSection)
                {
                    return m_LastCommandMode;
                }
            }
        }

        #endregion

        #region Client methods

        /// <summary>
        /// Sets this client's ready for Save/Load flag and notify the project server.
        /// Fires this.ReadyStateChanged event.
        /// </summary>
        internal void SetReadyForLoad()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetReadyForLoad started.");

                var timestamp = Environment.TickCount;

                lock (m_CriticalSection)
                {
                    // Only the Pending to Ready transition does anything. Repeated calls, or calls
                    // from any other state, do nothing and raise no event.
                    if (CurrentClientState == ClientState.Pending)
                    {
                        // notify the project server that we're ready
                        CurrentClientState = ClientState.Ready;

                        // Hand over the allowed load order when becoming Ready. From then on,
                        // additions and serializer registrations throw.
                        m_InboundUrlQuery.ApplyProjectItemOrderList(m_ProjectItemNames);

                        if (ReadyStateChanged != null)
                        {
                            // The handler runs while m_CriticalSection is held. A handler that
                            // waits on another thread which needs this lock will deadlock, and any
                            // exception it throws is only logged by the catch below.
                            ReadyStateChanged(this, EventArgs.Empty);
                        }
                    }
                }

                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetReadyForLoad finished after {0}ms.", Environment.TickCount - timestamp);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "SetReadyForLoad: exception {0}", ex);
            }

        }


        /// <summary>
        /// An item saved with the DataContract LZ4 scheme, the one that its AddDataContractLz4Serialization call
        /// registers (the graphics assigner's, 092, layer manager).
        /// </summary>
        public void AddProjectItem(IProjectItem projectItem)
        {
            AddProjectItem(projectItem, MementoSerializationScheme.Lz4Compressed);
        }

        /// <summary>
        /// Adds a new IProjectItem to item collection
        /// </summary>
        /// <param name="projectItem">IProject to add</param>
        /// <param name="defaultSerializationScheme">Default serialization scheme to use for this item</param>
        /// <param name="datalessItem">Optional; true if this project item has no data (not used in Project Server)</param>
        public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false)
        {
            lock (m_CriticalSection)
            {
                // the item name must be in the load order.
                // can't ignore items just because.
                if (!m_ProjectItemNames.Contains(projectItem.Name()))
                {
                    PriroraAssert.Assert(false, "Cannot add IProjectItem " + projectItem.Name() + " if its name is not in the load order.");
                }
                if (ReadyForLoadOrSave)
                {
                    throw new InvalidOperationException(@"Cannot add IProjectItem to Client at this point");
                }

                m_InboundUrlQuery.AddProjectItem(projectItem, defaultSerializationScheme, datalessItem);
            }
        }

        /// <summary>
        /// adds a new indexed project item to the collection.  Allows clients to groups
        /// a collection of idential data types into a zero (0) indexed collection of
        /// similar objects
        /// </summary>
        /// <param name="indexedItem"></param>
        public void RequestAddIndexedProjectItem(IProjectItem indexedItem)
        {
            lock (m_CriticalSection)
            {
                m_InboundUrlQuery.CreateIndexedProjectItemRequest(indexedItem, RequestType.Add);
            }
        }

        /// <summary>
        /// Removes a non-permanent item from the list of really unsaved data.
        /// </summary>
        /// <param name="indexedItem">item to remove</param>
        public void RequestRemoveIndexedProjectItem(IProjectItem indexedItem)
        {
            lock (m_CriticalSection)
            {
                m_InboundUrlQuery.CreateIndexedProjectItemRequest(indexedItem, RequestType.Remove);
            }
        }

        /// <summary>
        /// associate a new IProjectItem that is serialized via DataContractLz4.  
        /// this is the general serialization method service provider clients should use.
        /// </summary>
        /// <param name="item">IProjectItem to asssociate the serializer with</param>
        /// <param name="knownTypes">IEnumerable of Type object for all of the types that could possibly be serialized for item.</param>
        public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes)
        {
            AddSerializer(item, new Lz4Serializer(knownTypes), false);
        }

        /// <summary>
        /// associate a new IProjectItem that is serialized via ProtoBuf.net (PBuf).
        /// this is the general serialization method measure providers clients should use for high performance serialization.
        /// </summary>
        /// <param name="item">>IProjectItem to asssociate the serializer with</param>
        /// <param name="typeData">The ProtoBuf.Meta.RuntimeTypeModel for all of the serializable type for item</param>
        public void AddProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData)
        {
            AddSerializer(item, new ProtoBufSerializer(typeData), false);
        }

        /// <summary>
        /// given a item that is already associated with some serialize, set the default serialization scheme to use with non-indexed items.
        /// Tihs is needed to ensure that target derivatives of large-data types (like blocking data) can always save data using the source
        /// datatype ensuring inter-compatibility, to allow for future optimizations like caching of individual items.
        /// </summary>
        /// <param name="item">IProjectItem that has already been added with AddSerializer</param>
        /// <param name="scheme">Serialization scheme to use for new data when saving memento</param>
        public void SetIndexedItemDefaultSerializationScheme(IProjectItem item, MementoSerializationScheme scheme)
        {
            m_InboundUrlQuery.SetIndexedItemDefaultSerializationScheme(item, scheme);
        }

        /// <summary>
        /// associate a new indexed IProjectItem that is serialized via DataContractLz4.  
        /// this is the general serialization method service provider clients should use.
        /// </summary>
        /// <param name="item">IProjectItem to asssociate the serializer with</param>
        /// <param name="knownTypes">IEnumerable of Type object for all of the types that could possibly be serialized for item.</param>
        public void AddIndexedItemDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes)
        {
            AddSerializer(item, new Lz4Serializer(knownTypes), true);
        }

        /// <summary>
        /// associate a new indexed IProjectItem that is serialized via ProtoBuf.net (PBuf).
        /// this is the general serialization method measure providers clients should use for high performance serialization.
        /// </summary>
        /// <param name="item">IProjectItem to asssociate the serializer with</param>
        /// <param name="typeData">The ProtoBuf.Meta.RuntimeTypeModel for all of the serializable type for item</param>
        public void AddIndexedItemProtoBufSerialization(IProjectItem item, RuntimeTypeModel typeData)
        {
            AddSerializer(item, new ProtoBufSerializer(typeData), true);
        }


        /// <summary>
        /// gets all of the registered non-indexed projectitem names, -- use to read the kernel config
        /// </summary>
        IEnumerable<string> IProjectClient.GetPermanentProjectItemsNames()
        {
            lock (m_CriticalSection)
            {
                if (ReadyForLoadOrSave)
                {
                    return m_InboundUrlQuery.GetItemNames();
                }

                throw new InvalidOperationException("Cannot run operation on non-ready Client");
            }
        }


        /// <summary>
        /// loads a project item with data
        /// </summary>
        /// <param name="projectItemName">Name of project item to be modified</param>
        /// <param name="projectItemWithData">Bytes to be loaded into project item</param>
        void IProjectClient.LoadProjectItem(string projectItemName, byte[] projectItemWithData)
        {
            // The mode is read under m_SerializationCriticalSection, not m_CriticalSection. It can
            // change between this check and the work below.
            if (CurrentCommandMode != CommandMode.Load)
            {
                throw new InvalidOperationException("LoadProjectItem: bad command mode!");
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "LoadProjectItem started for {0}.", projectItemName);
            var timestamp = Environment.TickCount;

            ProjectItemMemento memento = null;

            ItemData args;
            IProjectItem projectItem;

            lock (m_CriticalSection)
            {
                projectItem = GetProjectItemDataByName(projectItemName, out args);

                if (projectItem != null)
                {
                    if (projectItemWithData != null)
                    {
                        memento = DeserializeAndLoadItem(projectItem, projectItemWithData);

                        // Non-null bytes that deserialize to null count as corrupt data and are
                        // thrown. Null bytes instead leave the memento null, and the item is
                        // loaded only if it is dataless.
                        if (memento == null)
                        {
                            throw new NullReferenceException("Null memento for item '" + projectItem.Name() + "'");
                        }
                    }
                }
                else
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "LoadProjectItem: item \"{0}\" does not exist", projectItemName);
                    // An unknown item name is logged and ignored rather than thrown. Save throws
                    // in the same situation.
                    return;
                }
            }

            // okay to call into item's object outside of lock since project must be in
            // load state and no other item should be loading.
            if ((memento != null) || args.DatalessItem)
            {
                projectItem.Load(memento);
            }

            var endTime = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "LoadProjectItem finished for {0} after {1}ms.", projectItemName, endTime - timestamp);
        }

        /// <summary>
        /// Calls the project item's WaitForLoadCompletion, if it has one.  External process can call this
        /// to wait for items to process their load data.
        /// </summary>
        /// <param name="projectItemName">Name of project item to wait on</param>
        void IProjectClient.WaitForLoadCompletion(string projectItemName)
        {
            if (CurrentCommandMode != CommandMode.Load)
            {
                throw new InvalidOperationException("WaitForLoadCompletion: bad command mode!");
            }

            lock (m_CriticalSection)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "WaitForLoadCompletion started for {0}.", projectItemName);
                var timestamp = Environment.TickCount;

                IProjectItem projectItem = GetProjectItemDataByName(projectItemName);

                if (projectItem != null)
                {
                    projectItem.WaitForLoadCompletion();
                }

                var endTime = Environment.TickCount;
                TraceSource.TraceEvent(TraceEventType.Information, 0, "WaitForLoadCompletion finished for {0} after {1}ms.",
                    projectItemName, endTime - timestamp);
            }
        }


        /// <summary>
        /// saves the data into raw data to be serialized and stored by host
        /// </summary>
        /// <param name="projectItemName">name of the project item to save and serialize</param>
        /// <param name="mode">save mode for this request</param>
        /// <returns>bytes to be transported for serialization</returns>
        byte[] IProjectClient.SaveProjectItem(string projectItemName, SaveRequestDataMode mode)
        {
            if (CurrentCommandMode != CommandMode.Save)
            {
                throw new InvalidOperationException("SaveProjectItem: bad command mode!");
            }

            lock (m_CriticalSection)
            {
                // get the project item's data
                ItemData args;
                IProjectItem projectItem = GetProjectItemDataByName(projectItemName, out args);

                if (projectItem != null)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "SaveProjectItem started for {0}, mode={1}.", projectItemName, mode);
                    var saveStartTime = Environment.TickCount;

                    // Dirtiness is read before any flag is cleared, so SaveIfDirty decides from
                    // the state at the moment of the request.
                    var itemHadUnsavedData = projectItem.UnsavedData();
                    byte[] retVal = null;

                    switch (mode)
                    {
                        case SaveRequestDataMode.SaveCurrentDataIfAny:
                            retVal = SaveAndSerializeItemMemento(projectItem, args);
                            break;

                        case SaveRequestDataMode.SaveIfDirty:
                            // A clean item returns null in this mode, the same result a dataless
                            // item gives.
                            if (itemHadUnsavedData)
                            {
                                // The flag is cleared before the memento is taken. If Save throws,
                                // the item is left marked clean without its data having been
                                // returned.
                                projectItem.ClearUnsavedDataFlag();
                                retVal = SaveAndSerializeItemMemento(projectItem, args);
                            }
                            break;

                        // This mode both clears the flag and returns the current data, whether or
                        // not the item was dirty.
                        case SaveRequestDataMode.ClearDirtyFlag:
                            projectItem.ClearUnsavedDataFlag();
                            retVal = SaveAndSerializeItemMemento(projectItem, args);
                            break;

                        default:
                            // An unrecognized mode returns null after logging instead of throwing.
                            TraceSource.TraceEvent(TraceEventType.Error, 0, "SaveProjectItem: unknown save mode {0}", mode);
                            break;
                    }

                    var endTime = Environment.TickCount;
                    TraceSource.TraceEvent(TraceEventType.Information, 0, "SaveProjectItem finished for {0} after {1}ms.",
                                    projectItemName, endTime - saveStartTime);
                    return retVal;
                }

                // else fail
                throw new InvalidOperationException("SaveProjectItem: missing Project item: " + projectItemName);
            }
        }


        /// <summary>
        /// clears an item's data
        /// </summary>
        /// <param name="projectItemName">Name of item to clear</param>
        void IProjectClient.ClearProjectItem(string projectItemName)
        {
            // Clearing is only permitted in Load mode. NotifyIsUnsubscribed therefore switches to
            // Load before clearing items.
            if (CurrentCommandMode != CommandMode.Load)
            {
                throw new InvalidOperationException("ClearProjectItem: bad command mode!");
            }

            TraceSource.TraceEvent(TraceEventType.Information, 0, "ClearProjectItem started for {0}.", projectItemName);
            var timestamp = Environment.TickCount;

            IProjectItem projectItem;
            lock (m_CriticalSection)
            {
                projectItem = GetProjectItemDataByName(projectItemName);
            }

            // invoke outside of lock.
            if (projectItem != null)
            {
                projectItem.Clear();
            }

            var endTime = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "ClearProjectItem finished for {0} after {1}ms.", projectItemName, endTime - timestamp);
        }

        /// <summary>
        /// cleans up the item prior to running project shutdown -- this should never block!
        /// </summary>
        /// <param name="projectItemName">name of item to cleanup</param>
        void IProjectClient.SafeShutdownProjectItem(string projectItemName)
        {
            // There is no command-mode check here, unlike WaitForSafeShutdownCompletion, which
            // requires Shutdown mode.
            TraceSource.TraceEvent(TraceEventType.Information, 0, "SafeShutdownProjectItem started for {0}.", projectItemName);
            var timestamp = Environment.TickCount;

            IProjectItem projectItem;
            lock (m_CriticalSection)
            {
                projectItem = GetProjectItemDataByName(projectItemName);
            }

            // invoke outside of lock.
            if (projectItem != null)
            {
                projectItem.SafeShutdown();
            }

            var endTime = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Information, 0, "SafeShutdownProjectItem finished for {0} after {1}ms.",
                projectItemName, endTime - timestamp);
        }

        /// <summary>
        /// for derivatives that override IProjectItem's SafeShutdown, call this function to wait
        /// until the shutdown completes.
        /// </summary>
        /// <param name="projectItemName">name of item to wait for shutdown on</param>
        public void WaitForSafeShutdownCompletion(string projectItemName)
        {
            if (CurrentCommandMode != CommandMode.Shutdown)
            {
                throw new InvalidOperationException("WaitForSafeShutdownCompletion: bad command mode!");
            }

            lock (m_CriticalSection)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "WaitForSafeShutdownCompletion started for {0}.", projectItemName);
                var timestamp = Environment.TickCount;

                IProjectItem projectItem = GetProjectItemDataByName(projectItemName);

                if (projectItem != null)
                {
                    projectItem.WaitForSafeShutdownCompletion();
                }

                var endTime = Environment.TickCount;
                TraceSource.TraceEvent(TraceEventType.Information, 0, "WaitForSafeShutdownCompletion finished for {0} after {1}ms.",
                    projectItemName, endTime - timestamp);
            }
        }

        /// <summary>
        /// notifies the client that the server mode is about to change
        /// </summary>
        /// <param name="mode">new mode</param>
        void IProjectClient.NotifyCommandModeChange(CommandMode mode)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "NotifyCommandModeChange to {0} called for client {1}.", mode, Details.Type);

            try
            {
                // Mode changes are rejected until the client is Ready. The throw is caught just
                // below, so callers see only a log entry and never an exception.
                if (!ReadyForLoadOrSave)
				{
					TraceSource.TraceEvent(TraceEventType.Error, 0, "NotifyCommandModeChange: Cannot process if not ready");
					throw new InvalidOperationException("Cannot run operation on non-ready Client");
				}

                var timestamp = Environment.TickCount;

                CommandMode oldMode;

                lock (m_CriticalSection)
                lock (m_SerializationCriticalSection)
                {
                    // Asking for the current mode again is a no-op and fires no event. A repeated
                    // Reset is expected and is not logged.
                    if (m_LastCommandMode == mode)
                    {
                        if (m_LastCommandMode != CommandMode.Reset)
                        {
                            // invalid call
                            TraceSource.TraceEvent(TraceEventType.Warning, 0, "NotifyCommandModeChange called with {0}, but already in this mode!", mode);
                        }
                        return;
                    }

                    oldMode = m_LastCommandMode;

                    switch (mode)
                    {
                        case CommandMode.Reset:
                            // On Reset, the pending indexed-item add and remove requests are
                            // folded in while the mode lock is held.
                            UpdateSerializationList();
                            break;

                        case CommandMode.Load:
                        case CommandMode.Save:
                        case CommandMode.Shutdown:
                            break;
                    }

                    // The mode is stored before handlers are notified, so a handler that reads
                    // CurrentCommandMode already sees the new mode.
                    m_LastCommandMode = mode;
                }

                // The delegate is copied to a local so an unsubscribe between the null check and
                // the call can't cause a null invocation. Handlers run outside the mode lock.
                var eh = CommandModeChanged;
                if (eh != null)
                {
                    eh(this, new CommandModeChangedEventArgs {OldMode = oldMode, NewMode = mode});
                }

                TraceSource.TraceEvent(TraceEventType.Information, 0, "NotifyCommandModeChange: took {0} ticks to go from {1} to {2}", Environment.TickCount - timestamp, oldMode, mode);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "NotifyCommandModeChange: threw {0}", ex);
            }
        }

        /// <summary>
        /// Sets the GC mode for interactive (batch) data
        /// </summary>
        void IProjectClient.SetInteractiveGcMode()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetInteractiveGcMode started.");
                var timestamp = Environment.TickCount;

                Singleton<Project>.Instance.GcModeControl.SetInteractiveGcMode();

                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetInteractiveGcMode finished in {0}ms.", Environment.TickCount - timestamp);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "SetInteractiveGcMode: threw {0}", ex);
            }
        }

        /// <summary>
        /// Sets the GC mode for low-latency data
        /// </summary>
        void IProjectClient.SetLowLatencyGcMode()
        {
            try
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetLowLatencyGcMode started.");
                var timestamp = Environment.TickCount;

                Singleton<Project>.Instance.GcModeControl.RestoreGcMode();

                //restore our state
                CompleteInitialClientRestore();

                TraceSource.TraceEvent(TraceEventType.Information, 0, "SetLowLatencyGcMode finished in {0}ms.", Environment.TickCount - timestamp);
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "SetLowLatencyGcMode: threw {0}", ex);
            }

        }

        /// <summary>
        /// If invoked, waits (for maxWaitTime) for the initial client restore to complete.
        /// Returns immediately if the restore has already been requested.
        /// </summary>
        /// <param name="maxWaitTime">time to wait for initial restore to occur</param>
        /// <returns>false if time out occurred waiting for the restore.</returns>
        public bool WaitForInitialClientRestore(TimeSpan maxWaitTime)
        {
            bool clientRestoreComplete;
            lock (m_CriticalSection)
            {
                clientRestoreComplete = m_HasClientRestorePointBeenRequested;
            }

            // The flag is checked first because an AutoResetEvent that is already consumed would
            // otherwise block until timeout. This returns false only on timeout.
            return clientRestoreComplete ? true : m_InitialClientRestoreComplete.WaitOne(maxWaitTime);
        }

        /// <summary>
        /// registers a new callback to be used to identify a schema to be used for
        /// a specific item's deserialization
        /// </summary>
        /// <param name="item">item to register schema resolution callback</param>
        /// <param name="callback">resolution callback</param>
        public void RegisterItemSerializationSchemeCallback(IProjectItem item, SerializationSchemeDelegate callback)
        {
            lock (m_CriticalSection)
            {
                m_InboundUrlQuery.RegisterSerializationSchemeCallback(item, callback);
            }
        }

        /// <summary>
        /// Checks the major data version of the item.
        /// </summary>
        /// <param name="projectItemName">name of project item</param>
        /// <param name="dataBytes">packed data serialization options</param>
        public void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "CheckProjectItemDataVersion started for {0}.", projectItemName);
            var timestamp = Environment.TickCount;

            lock (m_CriticalSection)
            {
                var projectItem = GetProjectItemDataByName(projectItemName);

                if (projectItem != null)
                {
                    if (dataBytes != null)
                    {
                        // Only the major version in the header is checked, and rejection is
                        // thrown. Null data is tolerated and only logged; an unknown item is
                        // silently ignored.
                        var curMajorVersion = ClientDataHeader.GetMajorVersion(dataBytes);
                        if (!projectItem.CheckValidDataVersion(curMajorVersion))
                        {
                            throw new InvalidDataException("Data too new for " + projectItemName);
                        }
                    }
                    else
                    {
                        TraceSource.TraceEvent(TraceEventType.Warning, 0, "CheckProjectItemDataVersion called with null data for {0}.", projectItemName);
                    }
                }
            }

            var endTime = Environment.TickCount;
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "CheckProjectItemDataVersion for {0} finished in {1}ms.",
                projectItemName, endTime - timestamp);
        }


        /// <summary>
        /// Clears the item's unsaved data flag.
        /// </summary>
        void IProjectClient.ClearUnsavedStatusFlag(string projectItemName)
        {
            lock (m_CriticalSection)
            {
                TraceSource.TraceEvent(TraceEventType.Information, 0, "ClearUnsavedStatusFlag started for {0}.", projectItemName);
                var timestamp = Environment.TickCount;

                IProjectItem projectItem = GetProjectItemDataByName(projectItemName);

                if (projectItem != null)
                {
                    projectItem.ClearUnsavedDataFlag();
                }

                TraceSource.TraceEvent(TraceEventType.Information, 0, "ClearUnsavedStatusFlag finished for {0} in {1}ms.",
                    projectItemName, Environment.TickCount - timestamp);
            }
        }

        /// <summary>
        /// Gets the item's unsaved dat flag.
        /// </summary>
        bool IProjectClient.GetUnsavedStatus(string projectItemName)
        {
            lock (m_CriticalSection)
            {
                bool retVal = false;

                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetUnsavedStatus started for {0}.", projectItemName);
                var timestamp = Environment.TickCount;

                IProjectItem projectItem = GetProjectItemDataByName(projectItemName);

                if (projectItem != null)
                {
                    retVal = projectItem.UnsavedData();
                }

                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetUnsavedStatus finished for {0} in {1}ms.",
                    projectItemName, Environment.TickCount - timestamp);

                return retVal;
            }
        }

        /// <summary>
        /// Gets the data and unsaved data status for all items that have at least one serialization scheme
        /// </summary>
        IEnumerable<ItemStatusData> IProjectClient.GetAllProjectItemsStatus(bool mergeRequests)
        {
            lock (m_CriticalSection)
            {
                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetAllProjectItemsStatus started. MergeRequests={0}.", mergeRequests);
                var timestamp = Environment.TickCount;

                // The snapshot is taken before pending requests are merged, so the returned list
                // reflects state as it was before this merge.
                List<ItemStatusData> statusList = m_InboundUrlQuery.GetItemStatuses();

                if (mergeRequests)
                {
                    UpdateSerializationList();
                }

                TraceSource.TraceEvent(TraceEventType.Verbose, 0, "GetAllProjectItemsStatus finished in {0}ms. MergeRequests={1}.",
                    Environment.TickCount - timestamp, mergeRequests);

                return statusList;
            }
        }

        public void SetAllowedLoadOrderedProjectItemNames(IEnumerable<string> itemNames)
        {
            lock (m_CriticalSection)
            {
                // The enumerable is kept by reference rather than copied, so later changes to the
                // caller's collection affect both the membership check and the load order.
                m_ProjectItemNames = itemNames;
            }
        }

        #endregion // IProjectClient implementation
        #endregion // Public methods

        #region Old diagnostic functions

        /// <summary>
        /// clears all permanent project items by running a load/reset command cycle
        /// </summary>
        internal void NotifyIsUnsubscribed()
        {
            lock (m_CriticalSection)
            {
                try
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, @"NotifyIsUnsubscribed started.");

                    ((IProjectClient)this).NotifyCommandModeChange(CommandMode.Load);
                    foreach (var projectItemName in ((IProjectClient)this).GetPermanentProjectItemsNames())
                    {
                        ((IProjectClient)this).ClearProjectItem(projectItemName);
                    }
                    ((IProjectClient)this).NotifyCommandModeChange(CommandMode.Reset);
                    TraceSource.TraceEvent(TraceEventType.Information, 0, @"NotifyIsUnsubscribed ended.");
                }
                catch (Exception e)
                {
                    TraceSource.TraceEvent(TraceEventType.Information, 0, string.Format(@"NotifyIsUnsubscribed threw {0}", e));
                }
            }
        }

        #endregion

        public override string ToString()
        {
            return Details.ToString();
        }
    }
}
