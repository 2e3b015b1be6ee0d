/*
 * Loads one proxy client's data as an ordered chain of client work requests. The chain opens with
 * a load-start notice and switches the client into load command mode and interactive GC mode. It
 * then sends one or more load requests per item the client reports, a load-end notice, and
 * wait-for-completion requests for those items. It closes by restoring low-latency GC and normal
 * command mode. DoTheWork runs the chain in order and records each worker's user description as
 * feedback. Item data comes from InputData, which the caller fills before Run.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;

namespace Project
{
    /// <summary>
    /// Set up and Run work requests for proxy client, for SESSION LOADING ONLY!!!
    /// </summary>
    internal class DialogSettingsPaneEditor : ProjectEventArgsPaneEditor
    {
        /// <summary>
        /// Matches the binary data from InputData to each reported item when the load requests are
        /// built.
        /// </summary>
        private readonly ClientSetPaneEditor dataHandler;
        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("LoadProxyClientWorkElement", System.Diagnostics.SourceLevels.Warning);


        public DialogSettingsPaneEditor(WorkElement parent, string description, ProxyClient proxy, ClientSetPaneEditor handler)
            : base(parent, description, proxy)
        {
            dataHandler = handler;
        }

        protected override void DoTheWork()
        {
            // Each worker is run to completion before the next one starts, so the mode switches
            // bracket all of the loading.
            foreach (var w in BuildWorkers())
            {
                w.Run();
                FeedbackData.Add(new WorkElementStringData { StringData = w.Info.UserDescription });
            }
        }

        private IEnumerable<WorkElement> BuildWorkers()
        {
            // Add intro and outro
            var workers = new List<WorkElement>(); 
            workers.Add(new IconPaneEditor(this, CallbackOpType.LoadStart, Proxy.Details));
            workers.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Load)));
            workers.Add(new ClientWorkElement(this, Proxy, new SetInteractiveGcModeWorkRequest(Proxy.Details.TagName)));

            // Add item specific loaders and the copy methods from the main part of the show file
            var matchingItemNameList = AllocateDeployment();
            // Every load request is created before the load-end notice, and the notice is created
            // before any wait request.
            workers.AddRange(GenerateLoadRequests(matchingItemNameList)); // Inside loaders
            workers.Add(new IconPaneEditor(this, CallbackOpType.LoadEnd, Proxy.Details));
            // These requests wait per item, so the item loads sent above can still be running
            // until each wait finishes.
            workers.AddRange(CopyAction(matchingItemNameList));  // outside loaders

            //finalize
            workers.Add(new ClientWorkElement(this, Proxy, new SetLowLatencyGcModeWorkRequest(Proxy.Details.TagName)));
            workers.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Normal)));
            return workers;
        }

        private IEnumerable<ClientWorkElement> GenerateLoadRequests(IEnumerable<ProjectItemStatusData> items)
        {
            //make a load request for each item's data, pass back list of work elements
            var ret = new List<ClientWorkElement>();
            // The list is materialized once, so every item is matched against the same list of
            // binary data taken from InputData.
            var binaryProjectItemData = InputData.OfType<BinaryProjectItemData>().ToList();
            foreach (var element in items)
            {
                traceSource.TraceEvent(TraceEventType.Information, 0, "GenerateLoadRequests: dealing with project item '{0}'", element);
                var spBuilds = dataHandler.ConnectDevice(binaryProjectItemData, element).ToList();
                // If ConnectDevice yields nothing, or its first entry is null, a load request is
                // still sent. It carries a LoadableBinaryItemData whose ItemName and ItemFileName
                // are both the item name, so an item named X loads from file name X.
                if (spBuilds.FirstOrDefault() == null)
                {
                    var loadDataFallback = new LoadableBinaryItemData()
                    {
                        ItemName = element.ItemName,
                        ItemFileName = element.ItemName,
                        ClientTagName = Proxy.Details.TagName
                    };
                    var clientWorker = new ClientWorkElement(this, Proxy, 
                        new LoadWorkRequest(Proxy.Details.TagName, element.ItemName));
                    traceSource.TraceEvent(TraceEventType.Information, 0, "LoadProxyClientWorkElement: Got null load data for {0}", element.ItemName);
                    clientWorker.InputData.Add(loadDataFallback);
                    ret.Add(clientWorker);
                }
                else
                {
                    // Otherwise there is one load request per returned data object, named by that
                    // object's ItemName rather than the status item's. One status item can
                    // therefore produce several load requests.
                    foreach (var t in spBuilds)
                    {
                        var clientWorker = new ClientWorkElement(this, Proxy, new LoadWorkRequest(Proxy.Details.TagName, t.ItemName));
                        traceSource.TraceEvent(TraceEventType.Information, 0, "LoadProxyClientWorkElement: load data for item {0}", t.ItemName);
                        clientWorker.InputData.Add(t);
                        ret.Add(clientWorker);
                    }
                }
            }
            return ret;
        }
    }
}
