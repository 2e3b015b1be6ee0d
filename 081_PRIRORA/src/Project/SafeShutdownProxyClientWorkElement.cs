using System.Collections.Generic;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;

namespace Project
{
    /// <summary>
    /// After client settings are restored, do these steps to get registered with network and running
    /// 1. Connect
    /// 2. Safe Shutdown each item
    /// 3. Wait for safe shutdown completion of each item
    /// 4. disconnect
    /// </summary>
    internal class SafeShutdownProxyClientWorkElement : ProxyClientWorkElement
    {


        public SafeShutdownProxyClientWorkElement(WorkElement jobID, string workPath, ProxyClient proxyClient )
            :base(jobID,workPath,proxyClient)
        {
        }

        protected override void DoTheWork()
        {
            foreach(var we in this.CreateShutdownSequence())
            {
                we.Run();//ignore status to get through safe shutdown for all items(caller already verified client can take commands)
                this.FeedbackData.Add(new WorkElementStringData() { StringData = we.Info.UserDescription });
            }
        }

        IEnumerable<WorkElement> CreateShutdownSequence()
        {
            var items = new List<WorkElement>()
                            {
                                new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Shutdown)),
                            };

            //get names to be used in safeshutdown work elements
            var itemsToShutdown = this.GetItemStatuses();
            itemsToShutdown.Reverse();

            items.AddRange(this.CreateSafeShutdownElements(itemsToShutdown));
            items.AddRange(this.CreateWaitForShutdownElements(itemsToShutdown));
                
            //once all items are disconnected, go back to config mode
            items.Add(new ClientWorkElement(this, Proxy, new CommandModeWorkRequest(Proxy.Details.TagName, CommandMode.Reset)));

            return items;
        }

        IEnumerable<ClientWorkElement> CreateSafeShutdownElements(IEnumerable<ProjectItemStatusData> items)
        {
            return items.Select(ci => new ClientWorkElement(this, Proxy, new SafeShutdownWorkRequest(ci.ItemName, this.Proxy.Details.TagName))).ToList();
        }

        IEnumerable<ClientWorkElement> CreateWaitForShutdownElements(IEnumerable<ProjectItemStatusData> items)
        {
            return items.Select(ci => new ClientWorkElement(this, Proxy, new WaitForSafeShutdownCompletionWorkRequest(ci.ItemName, this.Proxy.Details.TagName))).ToList();
        }
    }
}
