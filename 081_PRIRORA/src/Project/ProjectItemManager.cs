using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

using PRIRORA.Severity;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.UtilsLib;
using Project;

namespace Project
{
    /// <summary>
    ///ProjectItemManager: Manages project items
    /// </summary>
    class ProjectItemManager
    {
        /// <summary>
        /// Marks a numbered child name: "Test#" is an indexed parent and "Test#3" is its third
        /// child, so the text up to and including this character names the parent.
        /// </summary>
        const char IndexSeparator = '#';
        static readonly SeverityTraceSource traceSource = new SeverityTraceSource("ProjectItemManager", SourceLevels.Warning);

        /// <summary>
        /// Every public member that reads or replaces registeredItems takes this lock, including
        /// ApplyProjectItemOrderList, which swaps in a new list.
        /// </summary>
        readonly object syncObject = new object();    //for thread locking

        // Registered items in load order
        List<ItemData> registeredItems = new List<ItemData>();

        public ProjectItemManager ()
        {
        }

        /// <summary>
        /// Registers an item under its default scheme. Names shorter than two characters and
        /// duplicate names are rejected, and a name ending in '#' is registered as an indexed
        /// parent.
        /// </summary>
        public void AddProjectItem(IProjectItem item, MementoSerializationScheme defaultScheme, bool datalessItem = false)
        {
            lock (this.syncObject)
            {
                // A one-character name is refused, so a parent name always has at least one
                // character before its trailing '#'.
                if (item.Name().Count() < 2)
                {
                    throw new InvalidOperationException(item.Name() + " is invalid name for IProjectItem");
                }

                // Ensure item is not already registered
                if (this.registeredItems.Exists(data => data.Item.Name() == item.Name()))
                {
                    throw new InvalidOperationException(item.Name() + " already exists");
                }

                traceSource.TraceEvent(TraceEventType.Information, 0, "AddProjectItem: Added {0}", new object[]
                {
                item.Name()
                });
                ItemData projectItemData;
                // Only a name whose only '#' is its last character becomes a parent record that
                // can hold child serializers and a child default scheme.
                if (this.IsIndexedParentName(item.Name()))
                {
                    projectItemData = new IndexingItemData(item);
                }
                else
                {
                    projectItemData = new ItemData(item);
                }
                projectItemData.DefaultSerializationScheme = defaultScheme;
                if (datalessItem)
                {
                    projectItemData.DatalessItem = true;
                }
                this.registeredItems.Add(projectItemData);
            }
        }

        /// <summary>
        /// Attaches a serializer to an already registered item. With childSerializer set on an
        /// indexed parent, it goes into the child list; on any other item the flag is ignored and
        /// it goes into the item's own list.
        /// </summary>
        public void AddSerializer(IProjectItem item, IMementoSerializer serializer, bool childSerializer)
        {
            lock (this.syncObject)
            {
                // Ensure item is registered
                ItemData projectItemData = this.registeredItems.Find(data => data.Item == item);

                if (projectItemData == null)
                {
                    throw new InvalidOperationException(item.Name() + ": is not registered.");
                }

                List<IMementoSerializer> list;

                if ((projectItemData as IndexingItemData) != null && childSerializer)
                {
                    list = ((IndexingItemData)projectItemData).ChildSerializers;
                }
                else
                {
                    list = projectItemData.Serializers;
                }

                // Schemes are unique within each list, so the default lookup by scheme returns at
                // most one match.
                if (list.Any(existing => existing.Scheme == serializer.Scheme))
                {
                    throw new InvalidOperationException(item.Name() + ": Attempt to add duplicate serializer.");
                }

                list.Add(serializer);
            }
        }

        /// <summary>
        /// Returns the serializer whose scheme equals the default for the name. A name that does
        /// not end in '#' is routed through its parent to the child default scheme. It throws when
        /// nothing matches, including when no default scheme has a registered serializer.
        /// </summary>
        public IMementoSerializer GetDefaultSerializer(string itemName)
        {
            lock (this.syncObject)
            {
                // The lookup goes through each record's own name resolution, so a child name such
                // as "Test#3" is found through its parent record.
                ItemData projectItemData = this.registeredItems.Find(data => data.GetInstance(itemName) != null);

                if (projectItemData != null)
                {
                    IMementoSerializer memSerializer;

                    if ((projectItemData as IndexingItemData) != null && this.IsIndexedChildName(itemName))
                    {
                        memSerializer = ((IndexingItemData)projectItemData).ChildSerializers.FirstOrDefault(serializer => serializer.Scheme == ((IndexingItemData)projectItemData).ChildDefaultSerializationScheme);
                    }
                    else
                    {
                        memSerializer = projectItemData.Serializers.FirstOrDefault(serializer => serializer.Scheme == projectItemData.DefaultSerializationScheme);
                    }

                    if (memSerializer != null)
                    {
                        return memSerializer;
                    }
                }

                throw new InvalidOperationException("There is no default serialization object registered for item '" + itemName + "'");
            }
        }

        /// <summary>
        /// Same routing as GetDefaultSerializer, but it returns the whole list and throws when the resolved
        /// list is empty.
        /// </summary>
        public IEnumerable<IMementoSerializer> GetSerializers(string itemName)
        {
            lock (this.syncObject)
            {
                ItemData projectItemData = this.registeredItems.Find(data => data.GetInstance(itemName) != null);

                if (projectItemData != null)
                {
                    IEnumerable<IMementoSerializer> mementoSerializers;

                    if (projectItemData is IndexingItemData && this.IsIndexedChildName(itemName))
                    {
                        mementoSerializers = ((IndexingItemData)projectItemData).ChildSerializers;
                    }
                    else
                    {
                        mementoSerializers = projectItemData.Serializers;
                    }

                    if (mementoSerializers.Any())
                    {
                        return mementoSerializers;
                    }
                }

                throw new InvalidOperationException("No serializers registered for item: " + itemName);
            }
        }

        /// <summary>
        /// Sets the scheme GetDefaultSerializer uses for the children of an indexed parent. The name check
        /// comes before the lookup, so a registered non-indexed item fails on the name check.
        /// </summary>
        public void SetIndexedItemDefaultSerializationScheme(IProjectItem item, MementoSerializationScheme childDefaultScheme)
        {
            // Ensure item is  registered and is a container
            lock (this.syncObject)
            {
                if (!this.IsIndexedParentName(item.Name()))
                {
                    throw new InvalidOperationException("Cannot set indexed item default serialization on non-indexing item " + item.Name());
                }

                IndexingItemData addinPluginParent = this.registeredItems.Find(data => data.Item == item) as IndexingItemData;

                if (addinPluginParent == null)
                {
                    throw new InvalidOperationException(item.Name() + ": is not registered or is not indexed parent");
                }

                addinPluginParent.ChildDefaultSerializationScheme = childDefaultScheme;
            }
        }

        /// <summary>
        /// Passes an add or remove request for a numbered child to its parent record. The name must
        /// split into a parent "X#" and an index of at least 1, and the parent must already be
        /// registered.
        /// </summary>
        public void CreateIndexedProjectItemRequest(IProjectItem item, RequestType requestType)
        {
            traceSource.TraceEvent(TraceEventType.Information, 0, "CreateIndexedProjectItemRequest: {0} => {1}", new object[]
            {
            item.Name(),
            requestType
            });
            lock (this.syncObject)
            {
                int num = 0;
                string parentName = "";

                if (!this.GetIndexedItemNameAndIndex(item, out parentName, out num))
                {
                    throw new InvalidOperationException("Bad indexed project item name " + item.Name());
                }

                // Matches on the full parent name including the trailing '#', as produced by
                // GetIndexedItemNameAndIndex.
                IndexingItemData addinPluginParent = this.registeredItems.OfType<IndexingItemData>().ToList<IndexingItemData>().Find(parent => parent.Item.Name() == parentName);

                if (addinPluginParent != null)
                {
                    addinPluginParent.CreateRequest(new ChildItemRequest
                    {
                        RequestedItem = item,
                        ItemRequestType = requestType
                    });
                    return;
                }

                throw new InvalidOperationException("Non-existent indexed project item parent name " + parentName);
            }
        }

        /// <summary>
        /// Returns the first item, in load order, that any record resolves for the name, along with
        /// the record that owns it. Both are null when nothing matches.
        /// </summary>
        public IProjectItem GetProjectItem(string itemName, out ItemData itemData)
        {
            lock (this.syncObject)
            {
                foreach (ItemData projectItemData in this.registeredItems)
                {
                    IProjectItem projectItem = projectItemData.GetInstance(itemName);

                    if (projectItem != null)
                    {
                        itemData = projectItemData;
                        return projectItem;
                    }
                }

                itemData = null;
            }

            return null;
        }

        public IProjectItem GetProjectItem(string itemName)
        {
            ItemData projectItemData;
            return this.GetProjectItem(itemName, out projectItemData);
        }

        /// <summary>
        /// Tells every indexed parent to process its pending work. Other records are not affected.
        /// </summary>
        public void ApplyIndexedItemRequests()
        {
            lock (this.syncObject)
            {
                this.registeredItems.OfType<IndexingItemData>().ToList<IndexingItemData>().ForEach(parent => parent.ApplyRequests());
            }
        }

        /// <summary>
        /// Builds a new list each call, so callers can change the result without touching the
        /// registry. Entries come in load order.
        /// </summary>
        public List<ItemStatusData> GetItemStatuses()
        {
            List<ItemStatusData> dataList = new List<ItemStatusData>();

            lock (this.syncObject)
            {
                this.registeredItems.ForEach(data => dataList.AddRange(data.GetItemStatuses()));
            }

            return dataList;
        }

        /// <summary>
        /// Replaces any previous callback; only one callback is kept per item.
        /// </summary>
        public void RegisterSerializationSchemeCallback(IProjectItem item, SerializationSchemeDelegate callback)
        {
            lock (this.syncObject)
            {
                ItemData projectItemData = this.registeredItems.Find(data => data.Item == item);

                if (projectItemData == null)
                {
                    throw new InvalidOperationException("Cannot find a registered project item to add serialization callback to.");
                }

                projectItemData.SerializationSchemeCallback = callback;
            }
        }

        /// <summary>
        /// Unlike RegisterSerializationSchemeCallback, this resolves by name, so a child item gets its parent's callback.
        /// It returns null instead of throwing when none is set.
        /// </summary>
        public SerializationSchemeDelegate GetSerializationSchemeCallback(IProjectItem item)
        {
            SerializationSchemeDelegate result;
            lock (this.syncObject)
            {
                ItemData projectItemData = this.registeredItems.Find(data => data.GetInstance(item.Name()) != null);

                if (projectItemData != null && projectItemData.SerializationSchemeCallback != null)
                {
                    result = projectItemData.SerializationSchemeCallback;
                }
                else
                {
                    result = null;
                }
            }
            return result;
        }

        public IEnumerable<string> GetItemNames()
        {
            return this.GetItemStatuses().ConvertAll<string>(statusData => statusData.ItemName);
        }

        /// <summary>
        /// Replaces the load order with the listed items only. Registered items missing from
        /// orderList are dropped from the registry entirely. Unknown names are traced and skipped,
        /// and a duplicate name asserts and keeps its first position.
        /// </summary>
        public void ApplyProjectItemOrderList(IEnumerable<string> orderList)
        {
            lock (this.syncObject)
            {
                List<ItemData> queue = new List<ItemData>();

                foreach (string itemName in orderList.ToList<string>())
                {
                    ItemData projectItemData = this.registeredItems.Find(data => data.Item.Name().Equals(itemName));

                    if (projectItemData != null)
                    {
                        if (queue.FirstOrDefault(data => data.Item.Name().Equals(itemName)) == null)
                        {
                            queue.Add(projectItemData);
                        }
                        else
                        {
                            traceSource.TraceEvent(TraceEventType.Error, 0, "ApplyProjectItemOrderList: name \"{0}\" appears more than once in load order list!", new object[]
                            {
                        itemName
                            });
                            PriroraAssert.Assert(false, "Cannot have duplicate items in load order list.");
                        }
                    }
                    else
                    {
                        traceSource.TraceEvent(TraceEventType.Error, 0, "ApplyProjectItemOrderList: could not find a registered ProjectItem for name \"{0}\"", new object[]
                        {
                    itemName
                        });
                    }
                }

                List<string> datablock = queue.ConvertAll<string>(data => data.Item.Name());

                traceSource.TraceEvent(TraceEventType.Information, 0, "ApplyProjectItemOrderList: order list is now: [{0}]", new object[]
                {
            string.Join(",", datablock)
                });
                this.registeredItems = queue;
            }
        }

        /// <summary>
        /// True only when the first '#' is also the last character, e.g. "Test#". An empty name or
        /// a name without '#' gives false.
        /// </summary>
        private bool IsIndexedParentName(string itemName)
        {
            return itemName.Length > 0 && itemName.Length - 1 == itemName.IndexOf('#');
        }

        private bool IsIndexedChildName(string itemName)
        {
            // True for any name that is not indexed-parent style. A name with no '#' gives IndexOf
            // -1, so it also counts as a child here; callers combine this check with the
            // parent-record test.
            return itemName.Length > 0 && itemName.IndexOf('#') < itemName.Length - 1;
        }

        /// <summary>
        /// Splits "Test#12" into caption "Test#" and index 12. Fails for a leading '#', a missing
        /// or non-numeric suffix, or an index below 1. On failure the caption can still hold the
        /// prefix.
        /// </summary>
        private bool GetIndexedItemNameAndIndex(IProjectItem item, out string caption, out int indexItemNum)
        {
            bool result = false;

            // defaults
            caption = "";
            indexItemNum = 0;

            int index = item.Name().IndexOf('#');

            // Ensure index is not at beginning of string
            if (index > 0 && index < item.Name().Count())
            {
                caption = item.Name().Substring(0, index + 1);
                result = int.TryParse(item.Name().Substring(index + 1), out indexItemNum);

                // Also catches a failed parse, because TryParse sets the index to 0 in that case.
                if (indexItemNum < 1)
                {
                    traceSource.TraceEvent(TraceEventType.Error, 0, "GetIndexedItemNameAndIndex: item name must contain a valid number string after '#' character, or resulting parsed index must be greater that zero.");
                    result = false;
                }
            }
            return result;
        }
	}
}
