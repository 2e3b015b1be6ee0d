using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using System.Collections.Generic;
using System.Linq;

namespace Project
{
    /// <summary>
    /// Adds waiter items for the specified client. 
    /// </summary>
    abstract class ProxyClientWorkElement : WorkElement
    {
        private ProxyClient proxyClient;

        protected ProxyClientWorkElement(WorkElement parent, string description, ProxyClient proxy) : base(parent, description)
        {
            Proxy = proxy;
        }

        protected ProxyClient Proxy
        {
            get => proxyClient;
            set => proxyClient = value;
        }

        /// <summary>
        /// Returns one wait request per item, in item order, all aimed at this client.
        /// </summary>
        protected IEnumerable<ClientWorkElement> CreateWaitElements(IEnumerable<ProjectItemStatusData> items)
        {
            List<ClientWorkElement> waitElements = new List<ClientWorkElement>();

            foreach (ProjectItemStatusData item in items)
            {
                var waitWorkRequest = new WaitForLoadCompletionWorkRequest(item.ItemName, Proxy.Details.TagName);
                waitElements.Add(new ClientWorkElement(this, Proxy, waitWorkRequest));
            }

            return waitElements;
        }

        protected List<ProjectItemStatusData> GetItemStatuses()
        {
            var statusElement = new ClientWorkElement(this, Proxy, new GetItemsStatusWorkRequest(Proxy.Details.TagName, ItemsGetMode.NoMergeRequests));
            statusElement.Run();

            // Database queue items are left out, so they are neither loaded nor waited on.
            return statusElement.OutputData.OfType<ProjectItemStatusData>().Where(item => item.ItemType != ProjectItemType.PackageOutsideScope).ToList();
        }
    }
}
