/*
 * Base for work elements that drive a single proxy client. AllocateDeployment asks the client for
 * its current items, and CopyAction turns those items into wait-for-load-completion requests for
 * the same client.
 */
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ProjectLib;
using PRIRORA.NetworkTypes;

namespace Project
{
    internal abstract class ProjectEventArgsPaneEditor : WorkElement
    {
        private ProxyClient proxy;

        protected ProjectEventArgsPaneEditor(WorkElement parent, string description, ProxyClient proxyClient) : base(parent, description)
        {
            Proxy = proxyClient;
        }

        protected ProxyClient Proxy
        {
            get { return proxy; }
            set { proxy = value; }
        }

        /// <summary>
        /// Only builds the requests, one per item in input order; callers run them.
        /// </summary>
        protected IEnumerable<ClientWorkElement> CopyAction(IEnumerable<ProjectItemStatusData> items)
        {
            var ret = new List<ClientWorkElement>();
            foreach (var item in items)
            {
                var request = new WaitForLoadCompletionWorkRequest(item.ItemName, Proxy.Details.TagName);
                ret.Add(new ClientWorkElement(this, Proxy, request));
            }
            return ret;
        }

        protected List<ProjectItemStatusData> AllocateDeployment()
        {
            // Runs synchronously at once with the NoMergeRequests mode. Status items of type
            // InteractiveStatusServer are dropped, so they get neither load nor wait requests.
            var sneakMode = new ClientWorkElement(this, Proxy,
                new GetItemsStatusWorkRequest(Proxy.Details.TagName, ItemsGetMode.NoMergeRequests));
            sneakMode.Run();
            return sneakMode.OutputData.OfType<ProjectItemStatusData>().Where(s => s.ItemType != ProjectItemType.InteractiveStatusServer).ToList();
        }
    }
}
