using System.Linq;
using System.Collections.Generic;


namespace PRIRORA.ProjectLib
{
    /// <summary>
    /// Work element to check for unsaved work in a Proxy. We run a GetItemsRequestWithStatus
    /// with no merge requests to reset the dirty flag of each item.
    /// </summary>
    public class CheckProxyClientUnsavedWorkElement : WorkElement
    {
        private readonly ProxyClient _proxyClient;


        public CheckProxyClientUnsavedWorkElement(WorkElement parentElement, string description, ProxyClient proxyClient)
            : base(parentElement, description)
        {
            _proxyClient = proxyClient;
        }

        protected override void DoTheWork()
        {
            // The status request with no merge requests also resets each item's dirty flag, so
            // this check changes the proxy's state.
            var cwe = new ClientWorkElement(this, _proxyClient, new GetItemsStatusWorkRequest(_proxyClient.Details.TagName, ItemsGetMode.NoMergeRequests));
            cwe.Run();

            AccumulateOutputAndFeedbackItems(cwe.OutputData);
        }

        private void AccumulateOutputAndFeedbackItems(IEnumerable<WorkElementData>  data)
        {
            // Only project item status entries are kept. If there are none, both output lists stay
            // as they are.
            var projectItems = data.OfType<ProjectItemStatusData>().ToList();
            if (projectItems.Count > 0)
            {
                OutputData.AddRange(projectItems);
                FeedbackData.AddRange(projectItems);
            }
        }
    }
}
