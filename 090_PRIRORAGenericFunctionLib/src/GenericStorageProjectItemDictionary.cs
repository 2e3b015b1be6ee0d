using System;
using System.Collections.Generic;

using PRIRORA.Severity;

using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib
{
    /// <summary>
    /// Holds one project item per storage type and registers each with the project client the first
    /// time that type is requested.
    /// </summary>
    public class GenericStorageProjectItemDictionary
    {
        private static SeverityTraceSource s_trace = new SeverityTraceSource("GenericStorageProjectItemDictionary", System.Diagnostics.SourceLevels.Error);

        /// <summary>
        /// Returns the most recently constructed dictionary; it stays null until a constructor has
        /// run.
        /// </summary>
        public static GenericStorageProjectItemDictionary TheItemDictionary
        {
            get
            {
                return s_theDictionary;
            }
        }

        private static GenericStorageProjectItemDictionary s_theDictionary;

        // ctor
        //
        public GenericStorageProjectItemDictionary(IProjectClient projectClient
                                          , IEnumerable<GenericStorageProjectItemType> initialItemTypes = null
                                          )
        {
            this.m_projectClient = projectClient;
            // Each construction replaces the static instance, so the last dictionary built is the
            // one storages find.
            s_theDictionary = this;
            
            if (initialItemTypes != null)
                foreach (var gsfiType in initialItemTypes)
                    this.RegisterNewItemTypeWithClient(gsfiType);
        }

        // Utility method to Look up the item based on the Generic storage type. This method will
        //  register the item type with the client if this is the first time that this type has been seen.
        //
        internal GenericStorageProjectItem FindGenericStorageItem(GenericStorageProjectItemType genericStorageProjectItemType)
        {
            GenericStorageProjectItem genericStorageProjectItem;
            // A missed lookup registers the type now, so callers never need to pre-register a
            // type.
            if (!m_rootManager.TryGetValue(genericStorageProjectItemType, out genericStorageProjectItem))
            {
                genericStorageProjectItem = RegisterNewItemTypeWithClient(genericStorageProjectItemType);
            }
            
            return genericStorageProjectItem;
        }

        // This method handles the registering of the item type with the client.
        //
        private GenericStorageProjectItem RegisterNewItemTypeWithClient(GenericStorageProjectItemType fileType)
        {
            s_trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "RegisterNewItemTypeWithClient called with type {0}", new object[] { fileType }); 
            
            GenericStorageProjectItem gsfi = new GenericStorageProjectItem(fileType);
            // Registering a type already in the map throws, which keeps one project item per type.
            if (m_rootManager.ContainsKey(fileType)) throw new InvalidOperationException("Cannot register this item twice:-- " + fileType.ToString());

            // If the "dontCloseAndLoad" flag is set then gsfi will not be cleared at save.
            // To ensure that the memento is there at file load, we don't register LegacyBeforeLoad items at all.
            if (fileType != GenericStorageProjectItemType.LegacyBeforeLoad)
                m_rootManager.Add(fileType, gsfi);

            // Both legacy types are registered as load only, so the client reads them but is not
            // asked to save them.
            bool loadOnly = ((fileType == GenericStorageProjectItemType.LegacyBeforeLoad)
                          || (fileType == GenericStorageProjectItemType.LegacyLoadOnly));
            m_projectClient.AddProjectItem(gsfi, MementoSerializationScheme.Lz4Compressed, loadOnly);


            // The memento type is listed here so the data contract serializer can handle
            // GenericStorageMemento values held by the item.
            m_projectClient.AddDataContractLz4Serialization(gsfi
                                              , new List<Type> { typeof(GenericStorageMemento) }
                                              );

            return gsfi;
        }

        readonly IProjectClient m_projectClient;
        readonly Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem> m_rootManager
           = new Dictionary<GenericStorageProjectItemType, GenericStorageProjectItem>();
    }
}
