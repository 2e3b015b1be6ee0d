/*
 * Keeps an ordered registry of serializer wrappers, one per registered project item, and answers
 * lookups, serializer choices and reorderings against it. DeployDeployment must register an item
 * before OpenSolution, ResolveDevice or UnregisterConfig can attach serializers, a child default
 * scheme or a callback to it. Those three find the wrapper by the item reference, while
 * ConnectNetwork, ExitOptions, ViewMemory and ListEmulator find it by name through each wrapper's
 * own ViewMemory. Names ending in the '#' separator mark indexed parents, whose wrappers also keep
 * child serializers and take requests for numbered children named parent plus index. Every public
 * method that touches the list holds syncRoot while doing so.
 */
namespace Project
{
    internal class DialogServicePaneEditor
    {
        /// <summary>
        /// Marks indexed names: a parent name ends with it, as in "Test#", and a child adds a
        /// number after it, as in "Test#3".
        /// </summary>
        const char indexSeparator = '#';
        static readonly PRIRORA.Severity.SeverityTraceSource
            traceSource = new PRIRORA.Severity.SeverityTraceSource("ProjectItemManager", System.Diagnostics.SourceLevels.Warning);
        /// <summary>
        /// Guards serializerWrappers and the wrappers' serializer lists; each public method locks
        /// it for its whole lookup and update.
        /// </summary>
        readonly object syncRoot = new object();
        /// <summary>
        /// Registration order matters: name lookups return the first matching wrapper, status lists
        /// follow this order, and UpdateProcess replaces the list with a reordered one.
        /// </summary>
        System.Collections.Generic.List<TextFileSerializerPaneEditor> serializerWrappers = new System.Collections.Generic.List<TextFileSerializerPaneEditor>();

        #region Public methods

        /// <summary>
        /// Registers a new wrapper for item with the given default scheme, refusing names shorter
        /// than two characters and names already registered.
        /// </summary>
        public void DeployDeployment(PRIRORA.NetworkTypes.IProjectItem item,
            PRIRORA.NetworkTypes.MementoSerializationScheme
                defaultScheme, bool datalessItem = false)
        {
            lock ( this.syncRoot )
            {
                if (System.Linq.Enumerable.Count<char>( item.Name()) < 2)
                {
                    throw new System.InvalidOperationException(item.Name() + " is invalid name for IProjectItem");
                }

                // Duplicates are judged by name, not by reference, so a second item object with
                // the same name is refused.
                if (this.serializerWrappers.Exists(wrapper => wrapper.Item.Name() == item.Name()))
                {
                    throw new System.InvalidOperationException(item.Name() + " already exists");
                }

                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "AddProjectItem: Added {0}",
                    item.Name());
                
                // A name whose first '#' is its last character, such as "Test#", gets the
                // indexed-parent wrapper so it can hold child serializers; "Test" or "Test#3" get
                // the plain one.
                TextFileSerializerPaneEditor serializerWrapper = IsIndexedParentName(item.Name()) ? new ActivityDesignerPaneEditor(item) : new TextFileSerializerPaneEditor(item);
                
                serializerWrapper.DefaultSerializationScheme = defaultScheme;
                // DatalessItem is only set here, never cleared, so passing false leaves the
                // property untouched.
                if (datalessItem)
                {
                    serializerWrapper.DatalessItem = true;
                }

                this.serializerWrappers.Add(serializerWrapper);
            }
        }

        /// <summary>
        /// Adds a serializer to an item already registered by DeployDeployment and looked up by
        /// reference; each list allows at most one serializer per scheme.
        /// </summary>
        public void OpenSolution(PRIRORA.NetworkTypes.IProjectItem
            item,
            PRIRORA.NetworkTypes.IMementoSerializer serializerToAdd, bool forIndexedChildren)

        
        {
            lock (this.syncRoot)
            {
                TextFileSerializerPaneEditor serializer =
                    this.serializerWrappers.Find(wrapper => wrapper.Item == item);
                if (serializer == null)
                {
                    throw new System.InvalidOperationException(item.Name() +
                                                               ": is not registered.");
                }

                System.Collections.Generic.List<PRIRORA.NetworkTypes.IMementoSerializer> addSerializersTo;
                // forIndexedChildren only redirects to the child list on an indexed-parent
                // wrapper; on a plain wrapper it is ignored and the item's own list is used.
                if (serializer is ActivityDesignerPaneEditor && forIndexedChildren)
                {
                    addSerializersTo = (serializer as ActivityDesignerPaneEditor).ChildSerializers;
                }
                else
                {
                    addSerializersTo = serializer.Serializers;
                }

                if (System.Linq.Enumerable.Any<PRIRORA.NetworkTypes.IMementoSerializer>(addSerializersTo,
                    existing => existing.Scheme == serializerToAdd.Scheme))
                {
                    throw new System.InvalidOperationException(item.Name() + 
                        ": Attempt to add duplicate serializer.");
                }

                addSerializersTo.Add(serializerToAdd);
            }
        }

        /// <summary>
        /// Returns the serializer whose scheme equals the relevant default: when an indexed-parent
        /// wrapper answers for "Test#3", the child default set by ResolveDevice is matched against
        /// the child list, while "Test#" itself uses the wrapper's default against its own list.
        /// </summary>
        public PRIRORA.NetworkTypes.IMementoSerializer ConnectNetwork(string itemName) 
        
        
        {
            lock ( this.syncRoot )
            {
                // The first wrapper in list order that recognises the name answers; later wrappers
                // are not consulted even if the first has no matching serializer.
                TextFileSerializerPaneEditor wrapper = this.serializerWrappers.Find(w => w.ViewMemory(itemName) != null);
                if ( wrapper != null )
                {
                    PRIRORA.NetworkTypes.IMementoSerializer s;
                    if ( wrapper is
                        ActivityDesignerPaneEditor && IsIndexedChildName( itemName))
                    {
                        s = System.Linq.Enumerable.FirstOrDefault<PRIRORA.NetworkTypes.IMementoSerializer>( (wrapper as ActivityDesignerPaneEditor).ChildSerializers,
                            serializer => serializer.Scheme == (wrapper as ActivityDesignerPaneEditor).ChildDefaultSerializationScheme);
                    }
                    else
                    {
                        s = System.Linq.Enumerable.FirstOrDefault<PRIRORA.NetworkTypes.IMementoSerializer>( wrapper.Serializers,
                            serializer => serializer.Scheme == wrapper.DefaultSerializationScheme);
                    }

                    if ( s != null )
                    {
                        return s;
                    }
                }

                // Reached both when no wrapper knows the name and when the chosen list has no
                // serializer for the default scheme.
                throw new System.InvalidOperationException( "There is no default serialization object registered for item '" + itemName + "'" );
            }
        }

        /// <summary>
        /// Returns the serializers registered for the name, choosing the child or own list the same
        /// way as ConnectNetwork, and throws rather than returning an empty sequence.
        /// </summary>
        public System.Collections.Generic.IEnumerable<PRIRORA.NetworkTypes.IMementoSerializer> 
            ExitOptions( string itemName )
        {
            lock ( this.syncRoot )
            {
                TextFileSerializerPaneEditor s = this.serializerWrappers.Find(wrapper => wrapper.ViewMemory(itemName) != null);
                if ( s != null)
                {
                    System.Collections.Generic.IEnumerable<PRIRORA.NetworkTypes.IMementoSerializer> all;
                    if (s is ActivityDesignerPaneEditor && IsIndexedChildName(itemName))
                    {
                        all = (s as ActivityDesignerPaneEditor).ChildSerializers;
                    }
                    else
                    {
                        all = s.Serializers;
                    }

                    if (System.Linq.Enumerable.Any(all))
                    {
                        return all;
                    }
                }

                throw new System.InvalidOperationException("No serializers registered for item: " + itemName);
            }
        }

        /// <summary>
        /// Sets the scheme ConnectNetwork picks for children of an indexed parent; the item must be
        /// registered, by reference, under a name ending in '#'.
        /// </summary>
        public void ResolveDevice(PRIRORA.NetworkTypes.IProjectItem item,
            PRIRORA.NetworkTypes.MementoSerializationScheme
                childDefaultScheme)
        {
            lock (this.syncRoot)
            {
                if (IsIndexedParentName(item.Name()))
                {
                    ActivityDesignerPaneEditor i
                        = this.serializerWrappers.Find(wrapper => wrapper.Item == item) as ActivityDesignerPaneEditor;
                    if (i == null)
                    {
                        throw new System.InvalidOperationException(item.Name()
                                                                   + ": is not registered or is not indexed parent");
                    }

                    i.ChildDefaultSerializationScheme = childDefaultScheme;
                    return;
                }

                throw new System.InvalidOperationException(
                    "Cannot set indexed item default serialization on non-indexing item " + item.Name());
            }
        }

        /// <summary>
        /// Forwards a request for a numbered child, such as "Test#3", to the registered parent
        /// wrapper "Test#" as an XmlFileHelperPaneEditor carrying the item and request type.
        /// </summary>
        public void RegisterAddin(PRIRORA.NetworkTypes.IProjectItem
            item, PRIRORA.ProjectLib.RequestType requestType)



        
        {
            // Traced before taking the lock, so the event is logged even when the name is then
            // refused.
            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                "CreateIndexedProjectItemRequest: {0} => {1}", item.Name(), requestType);
            lock ( this.syncRoot )
            {
                var indexNum = 0;
                string parentName = "";
                if (!TryGetIndexedItemNameAndIndex(item, out parentName, out indexNum))
                {
                    throw new System.InvalidOperationException("Bad indexed project item name " + item.Name());
                }

                // Only indexed-parent wrappers are searched, matching the parent name including
                // its trailing '#'.
                ActivityDesignerPaneEditor parent = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<ActivityDesignerPaneEditor>(this.serializerWrappers))
                    .Find(wrapper => wrapper.Item.Name() == parentName);
                if ( parent != null)
                {
                    parent.ExitTemplate(new XmlFileHelperPaneEditor
                        { RequestedItem = item, ItemRequestType = requestType });
                    return;
                }

                throw new System.InvalidOperationException("Non-existent indexed project item parent name " + parentName);
            }
        }

        /// <summary>
        /// Scans wrappers in list order and returns the first item any wrapper resolves for the
        /// name, together with that wrapper; both outputs are null when none does.
        /// </summary>
        public PRIRORA.NetworkTypes.IProjectItem ViewMemory(
            string itemName,
            out TextFileSerializerPaneEditor owningWrapper)

        {
            lock (this.syncRoot)
            {
                foreach (
                    TextFileSerializerPaneEditor tfswrapper in serializerWrappers)
                {
                    PRIRORA.NetworkTypes.IProjectItem found =
                        tfswrapper.ViewMemory(itemName);
                    if (found != null)
                    {
                        owningWrapper = tfswrapper;
                        return found;
                    }
                }

                owningWrapper = null;
                return null;
            }
        }

        public PRIRORA.NetworkTypes.IProjectItem ViewMemory(string itemName)
        {
            return ViewMemory(itemName, out _);
        }

        /// <summary>
        /// Calls UnregisterConfig on every indexed-parent wrapper; plain wrappers are skipped.
        /// </summary>
        public void FindAspect()

        
        {
            lock (this.syncRoot)
            {
                System.Linq.Enumerable.ToList(System.Linq.Enumerable.OfType<ActivityDesignerPaneEditor>(this.serializerWrappers)).ForEach(parent => parent.UnregisterConfig());
            }
        }
        
        /// <summary>
        /// Collects each wrapper's status entries in registration order into a new list, built
        /// under the lock but returned after the lock is released.
        /// </summary>
        public System.Collections.Generic.List<PRIRORA.NetworkTypes.ItemStatusData> ExitTemplate()

        
        {
            System.Collections.Generic.List<PRIRORA.NetworkTypes.ItemStatusData> statusData =
                new System.Collections.Generic.List<PRIRORA.NetworkTypes.ItemStatusData>();
            
            lock ( this.syncRoot )
            {
                this.serializerWrappers.ForEach(wrapper => statusData.AddRange(wrapper.FindAspect()));
            }
            
            return statusData;
        }

        /// <summary>
        /// Attaches a scheme callback to the wrapper of an item found by reference, replacing any
        /// callback it already had.
        /// </summary>
        public void UnregisterConfig(PRIRORA.NetworkTypes.IProjectItem
                item,
            PRIRORA.NetworkTypes.SerializationSchemeDelegate callback)
        {
            lock ( this.syncRoot )
            {
                TextFileSerializerPaneEditor serializerWrapper =
                    this.serializerWrappers.Find(wrapper => wrapper.Item == item);
                if ( serializerWrapper != null)
                {
                    serializerWrapper.SerializationSchemeCallback = callback;
                    return;
                }

                throw new System.InvalidOperationException(
                    "Cannot find a registered project item to add serialization callback to.");
            }
        }

        /// <summary>
        /// Looks the wrapper up by the item's name rather than by reference, so it returns the
        /// callback of whichever wrapper first resolves that name; returns null when no wrapper is
        /// found or none is set.
        /// </summary>
        public PRIRORA.NetworkTypes.SerializationSchemeDelegate ListEmulator(PRIRORA.NetworkTypes.IProjectItem
            item)
        {
            lock ( this.syncRoot )
            {
                TextFileSerializerPaneEditor serializer =
                    this.serializerWrappers.Find(wrapper => wrapper.ViewMemory(item.Name()) != null);

                
                if (serializer != null && serializer.SerializationSchemeCallback != null)
                {
                    return serializer.SerializationSchemeCallback;
                }

                return null;
            }
        }

        /// <summary>
        /// Names come from the status entries, so their order and count follow ExitTemplate.
        /// </summary>
        public System.Collections.Generic.IEnumerable<string> AttachToolbox()
        {
            return ExitTemplate().ConvertAll(status => status.ItemName);
        }

        /// <summary>
        /// Rebuilds the wrapper list in the order of itemNames, matching each name exactly against
        /// a registered item's Name(). Unknown names are logged and skipped, repeats are logged and
        /// raise an assertion, and wrappers whose names are absent are left out. With wrappers A,
        /// B, C and names [C, A, C], the new list is C, A: the repeated C is logged and B is
        /// dropped.
        /// </summary>
        public void UpdateProcess(System.Collections.Generic.IEnumerable<string>
            itemNames)

        {
            lock (this.syncRoot)
            {
                var newOrder = new System.Collections.Generic.List<TextFileSerializerPaneEditor>();
                // itemNames is enumerated once, into a list, before the loop.
                foreach (string name in System.Linq.Enumerable.ToList(itemNames))
                {
                    TextFileSerializerPaneEditor loadName =
                        this.serializerWrappers.Find(wrapper => wrapper.Item.Name().Equals(name));
                    if (loadName != null)
                    {
                        if (System.Linq.Enumerable.FirstOrDefault(newOrder, wrapper => wrapper.Item.Name().Equals(name)) == null)
                        {
                            newOrder.Add(loadName);
                        }
                        else
                        {
                            traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                                "ApplyProjectItemOrderList: name \"{0}\" appears more than once in load order list!",
                                name);
                            
                            PRIRORA.UtilsLib.PriroraAssert.Assert(false, "Cannot have duplicate items in load order list.");
                        }
                    }
                    else
                    {
                        traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                            "ApplyProjectItemOrderList: could not find a registered ProjectItem for name \"{0}\"",
                            name);
                    }
                }

                System.Collections.Generic.List<string> afterConversion = newOrder.ConvertAll(wrapper => wrapper.Item.Name());
                
                traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0,
                    "ApplyProjectItemOrderList: order list is now: [{0}]", string.Join(",", afterConversion));
                // The old list is replaced only after all names are processed, still under the
                // lock.
                this.serializerWrappers = newOrder;
            }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// True when the first '#' is the last character: "Test#" has it at 4 with length 5, so it
        /// passes, while "A#B#" has its first '#' at 1 and fails.
        /// </summary>
        private bool IsIndexedParentName(string name)
        {
            return name.Length > 0 && (name.Length - 1 == name.IndexOf(
                indexSeparator));
        }

        /// <summary>
        /// True when the first '#' comes before the last character: "Test#3" has it at 4, below 5,
        /// so it counts as a child name.
        /// </summary>
        private bool IsIndexedChildName(string name)
        {
            return name.Length > 0 && (name.IndexOf(
                indexSeparator) < name.Length - 1);
        }

        /// <summary>
        /// Splits "Test#3" into the parent "Test#", keeping the separator, and the index 3. It
        /// fails when '#' is first or missing, when the rest is not an integer, or when the index
        /// is below 1, as with "Test#0".
        /// </summary>
        private bool TryGetIndexedItemNameAndIndex(PRIRORA.NetworkTypes.IProjectItem
            item,
            out string parentName, out int index)

        {
            bool goodName = false;
            parentName = "";
            index = 0;
            int idx = item.Name().IndexOf(
                indexSeparator);
            if (idx > 0 && idx < System.Linq.Enumerable.Count<char>(item.Name()))
            {
                parentName = item.Name().Substring(0, idx + 1);
                // A failed parse leaves index at 0, so the check below also logs it as an error.
                goodName = int.TryParse(item.Name().Substring(idx + 1), out index);

                if (index < 1)
                {
                    traceSource.TraceEvent(System.Diagnostics.TraceEventType.Error, 0,
                        "GetIndexedItemNameAndIndex: item name must contain a valid number string after '#' character, or resulting parsed index must be greater that zero.");
                    goodName = false;
                }
            }

            return goodName;
        }

        #endregion
    }
}
