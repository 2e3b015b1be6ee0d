using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// Project Item that has a list of subitems, which are also project items
    /// </summary>
    internal class ActivityDesignerPaneEditor : TextFileSerializerPaneEditor
    {
        /// <summary>
        /// Contains the list of subitems which are also IProjectItem
        /// </summary>
        private List<IProjectItem> listedData = null;
        /// <summary>
        /// Holds the list of next unsaved changes to be saved
        /// </summary>
        private readonly List<XmlFileHelperPaneEditor> nameCopy;
        /// <summary>
        /// Stores the scheme to serialize any data attached to this Item
        /// </summary>
        private List<IMementoSerializer> resourcesMem = null;
        /// <summary>
        /// Stores the choice scheme for serialization of Memento Properties when sending
        /// messages over the network.
        /// </summary>
        private MementoSerializationScheme manageType;

        /// <summary>
        /// Simple constructor to setup a data structure, taking an PRIRORA.NetworkTypes.IProjectItem as paremeter
        /// </summary>
        /// <param name="listPath"></param>
        public ActivityDesignerPaneEditor(IProjectItem listPath) : base(listPath)
        {
            // The child list, request queue and child serializer list start empty rather than
            // null, so lookups and saves work before any request is made.
            listedData = new List<IProjectItem>();
            nameCopy = new List<XmlFileHelperPaneEditor>();
            // The child default serialization scheme is left at its type default until set.
            ChildSerializers = new List<IMementoSerializer>();
        }

        /// <summary>
        /// Type to create logging messages from in this module
        /// </summary>
        private static readonly SeverityTraceSource listPath = new SeverityTraceSource("IndexingItemData");

        /// <summary>
        /// This holds the list of all serializers on the child items.
        /// </summary>
        public List<IMementoSerializer> ChildSerializers
        {
            get
            {
                return resourcesMem;
            }
            set
            {
                resourcesMem = value;
            }
        }
        /// <summary>
        /// This provides the scheme to serialize all children of this item unless requested otherwise.
        /// </summary>
        public MementoSerializationScheme ChildDefaultSerializationScheme
        {
            get
            {
                return manageType;
            }
            set
            {
                manageType = value;
            }
        }
        /// <summary>
        /// Return the IProjectItem with the given name or null if a matching one is not found
        /// </summary>
        /// <param name="findId"></param>
        /// <returns></returns>
        public override IProjectItem ViewMemory(string findId)
        {
            // The parent's own name is checked first, so a child sharing that name is never
            // returned.
            if (findId == Item.Name()) return Item;
            // Find the item in the list
            IProjectItem foundItem = listedData.FirstOrDefault(x => x.Name() == findId);
            if (foundItem != null) return foundItem;
            // If not in the list, then look in the change requests
            XmlFileHelperPaneEditor foundRequest = nameCopy.FirstOrDefault(x => x.RequestedItem.Name() == findId);
            return foundRequest == null ? null : foundRequest.RequestedItem;
        }
        /// <summary>
        /// Record requests made for child class changes to be stored until save is requested
        /// </summary>
        /// <param name="reqParameter"></param>
        public void ExitTemplate(XmlFileHelperPaneEditor reqParameter)
        {
            ((TraceSource)listPath).TraceEvent(TraceEventType.Information, 0, "CreateRequest called with {0}", reqParameter);
            // A child whose major data version differs from the parent is refused outright with an
            // exception, before any queue check; all other invalid requests are only traced and
            // dropped.
            if (reqParameter.RequestedItem.DataMajorVersion() != Item.DataMajorVersion())
            {
                throw new InvalidOperationException("Indexed child item cannot have different Major data version to parent.");
            }
            XmlFileHelperPaneEditor oldRequest = nameCopy.Find(x => x.RequestedItem.Name() == reqParameter.RequestedItem.Name());
            IProjectItem alreadyExists = listedData.FirstOrDefault(x => x.Name() == reqParameter.RequestedItem.Name());
            if (oldRequest == null)
            {
                // With no pending request, Remove is queued only for a listed child and Add only
                // for an unlisted one; any other request type is silently ignored.
                if (reqParameter.ItemRequestType == RequestType.Remove)
                {
                    if (alreadyExists == null)
                    {
                        ((TraceSource)listPath).TraceEvent(TraceEventType.Error, 0, "Cannot request to remove item {0} that does not exist.", reqParameter.RequestedItem.Name());
                    }
                    else
                    {
                        nameCopy.Add(reqParameter);
                    }
                }
                else if (reqParameter.ItemRequestType == RequestType.Add)
                {
                    if (alreadyExists == null)
                    {
                        nameCopy.Add(reqParameter);
                    }
                    else
                    {
                        ((TraceSource)listPath).TraceEvent(TraceEventType.Error, 0, "Cannot request to add item {0} that already exists", reqParameter.RequestedItem.Name());
                    }
                }
            }
            else
            {
                // At most one pending request exists per name: a repeat of the same type is traced
                // and ignored, while an opposite type replaces the old one, so Add then Remove
                // leaves only the Remove queued.
                if (oldRequest.ItemRequestType == reqParameter.ItemRequestType)
                {
                    ((TraceSource)listPath).TraceEvent(TraceEventType.Error, 0, "Cannot add duplicate request {0} for {1}", reqParameter.ItemRequestType, reqParameter.RequestedItem.Name());
                }
                else
                {
                    _ = nameCopy.Remove(oldRequest);
                    nameCopy.Add(reqParameter);
                }
            }
        }
        /// <summary>
        /// Apply all Project Item data modification requests to the Project Item; This occurs only at save time or at database load time.
        /// </summary>
        public void UnregisterConfig()
        {
            // Apply all requests to self First
            foreach (XmlFileHelperPaneEditor req in nameCopy)
            {
                if (req.ItemRequestType == RequestType.Remove)
                {
                    // The unsaved flag is cleared before removal so the dropped child no longer
                    // reports unsaved changes once it is out of the list.
                    req.RequestedItem.ClearUnsavedDataFlag();
                    _ = listedData.Remove(req.RequestedItem);
                    continue;
                }
                // Any request that is not a Remove is treated as an Add here, without checking
                // whether the name is already listed.
                listedData.Add(req.RequestedItem);
            }
            // The queue is emptied after applying, so calling this twice adds nothing the second
            // time.
            nameCopy.Clear();
            // Children are re-sorted in natural name order, so "item2" sorts before "item10"; the
            // comparison is case sensitive.
            listedData = listedData.OrderBy(x => x.Name(), NaturalSortComparer.AscendingCaseSensitive).ToList();
        }
        /// <summary>
        /// Mainly used when sending whole database state to a client, but also used for a file save when entire database needs to build a structure of itself and all subitems
        /// Always writes the full serialization of the data of this ListData, Sends an ItemStatus even if the client
        /// does not know about it
        /// </summary>
        /// <returns>ItemStatus array of full serialization, but of type Lightweight, to be appended to a database XML file</returns>
        public override IEnumerable<ItemStatusData> FindAspect()
        {
            List<ItemStatusData> allStatesCopy = new List<ItemStatusData>
            {
                AttachToolbox(Item, ProjectItemType.ActivityDesigner)
            };
            // Children are reported from their current saved list; queued changes are overlaid
            // below.
            listedData.ToList().ForEach(x => allStatesCopy.Add(AttachToolbox(x, ProjectItemType.IndexedData)));
            // Find removal ItemStatus and Re-add them
            foreach (XmlFileHelperPaneEditor removeData in nameCopy)
            {
                // A pending request replaces any status already built for that name, so a child
                // queued for removal reports ToBeRemoved instead of Saved or UnsavedChanges.
                ItemStatusData oldReq = allStatesCopy.Find(x => x.ItemName == removeData.RequestedItem.Name());
                if (oldReq != null)
                {
                    _ = allStatesCopy.Remove(oldReq);
                }
                allStatesCopy.Add(new ItemStatusData
                {
                    ClientName = "", // Not relevant
                    ItemName = removeData.RequestedItem.Name(),
                    ItemType = ProjectItemType.IndexedData,
                    ModStatus = ListEmulator(removeData.ItemRequestType)
                });
            }
            return allStatesCopy;
        }

        /// <summary>
        /// Maps a request type to a pending status; every type other than Add counts as
        /// ToBeRemoved.
        /// </summary>
        ModificationStatus ListEmulator(RequestType listFromChildClasses)
        {
            return listFromChildClasses == RequestType.Add ? ModificationStatus.ToBeAdded : ModificationStatus.ToBeRemoved;
        }
    }
}
