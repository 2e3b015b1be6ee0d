using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using System.Collections.Generic;
using System.Linq;

namespace Project
{
    /// <summary>
    ///     Work element instance for loading all client data into the specific online client.
    /// </summary>
    class LoadProxyClientWorkElement : ProxyClientWorkElement
    {
        private readonly FilterClientDataByTypeCommand loadDataCache;

        public LoadProxyClientWorkElement(WorkElement parent, string description, ProxyClient proxy, FilterClientDataByTypeCommand cache) : base(parent, description, proxy)
        {
            loadDataCache = cache;
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("LoadProxyClientWorkElement", System.Diagnostics.SourceLevels.Warning);

        protected override void DoTheWork()
        {
            // GenerateLoadRequests generates everything we need to run these on this thread (as subelements))

            // do all those on this thread.
            foreach (var loadRequest in GenerateLoadRequests())
            {
                // Each request runs synchronously here in list order, so the client sees load mode
                // before any item and configure mode only after every wait has finished.
                loadRequest.Run();
                FeedbackData.Add(new WorkElementStringData { StringData = loadRequest.Info.UserDescription });
            }
        }

        /// <summary>
        /// Order is fixed: load start, set load mode, interactive GC, item loads, load end, wait
        /// for each item, low-latency GC, back to configure.
        /// </summary>
        private IEnumerable<WorkElement> GenerateLoadRequests()
        {
            var workElements = new List<WorkElement>();

            // load cmds
            workElements.Add(new CommandCallbackWorkElement(this, CallbackOpType.LoadStart, Proxy.Details));
            workElements.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Load)));
            workElements.Add(new ClientWorkElement(this, Proxy, new SetInteractiveGcModeWorkRequest(Proxy.Details.TagName)));

            // Asks the client itself for its current items, so only items it reports get loaded or
            // waited on.
            var items = GetItemStatuses();
            workElements.AddRange(GenerateItemLoadRequests(items));

            workElements.Add(new CommandCallbackWorkElement(this, CallbackOpType.LoadEnd, Proxy.Details));

            // wait outcomes
            workElements.AddRange(CreateWaitElements(items));

            // (return to)configure
            workElements.Add(new ClientWorkElement(this, Proxy, new SetLowLatencyGcModeWorkRequest(Proxy.Details.TagName)));
            workElements.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Reset)));

            return workElements;
        }

        private IEnumerable<ClientWorkElement> GenerateItemLoadRequests(IEnumerable<ProjectItemStatusData> items)
        {
            List<ClientWorkElement> loadRequests = new List<ClientWorkElement>();

            // Cached data comes from this element's input; the list is built once and shared by
            // every item lookup.
            List<BinaryProjectItemData> cachedItems = InputData.OfType<BinaryProjectItemData>().ToList();
            foreach (ProjectItemStatusData item in items)
            {
                trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "GenerateLoadRequests: dealing with project item '{0}'", item);

                List<BinaryProjectItemData> children = loadDataCache.Execute(cachedItems, item).ToList();
                // An empty resolve result means nothing cached for this item, so the client is
                // asked to load it from a file named after the item.
                if (children.FirstOrDefault() == null)
                {
                    // item not in cache, it's from disk
                    var fileData = new LoadableBinaryItemData
                    {
                        ItemName = item.ItemName,
                        ItemFileName = item.ItemName,
                        ClientTagName = Proxy.Details.TagName
                    };

                    var newWork = new ClientWorkElement(this, Proxy, new LoadWorkRequest(Proxy.Details.TagName, item.ItemName));
                    trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadProxyClientWorkElement: Got null load data for {0}", item.ItemName);
                    newWork.InputData.Add(fileData);
                    loadRequests.Add(newWork);
                }
                else
                {
                    // One or more cached items found, load _all_ of them.
                    foreach (var loadData in children)
                    {
                        var newWork = new ClientWorkElement(this, Proxy, new LoadWorkRequest(Proxy.Details.TagName, loadData.ItemName));
                        trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "LoadProxyClientWorkElement: load data for item {0}", loadData.ItemName);
                        newWork.InputData.Add(loadData);
                        loadRequests.Add(newWork);
                    }
                }
            }
            return loadRequests;
        }
    }
}
