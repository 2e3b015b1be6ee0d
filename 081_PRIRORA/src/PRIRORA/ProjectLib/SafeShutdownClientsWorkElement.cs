using System.Collections.Generic;

namespace PRIRORA.ProjectLib
{
    public class SafeShutdownClientsWorkElement : WorkElement
    {
        /// <summary>
        /// </summary>
        public SafeShutdownClientsWorkElement (int jobId, string description, IEnumerable <ProxyClient> proxies)
            : base (jobId, description)
        {
            // One child per proxy, created with this element as its first argument instead of a
            // job id.
            foreach (ProxyClient client in proxies)
                new global::Project.SafeShutdownProxyClientWorkElement (this, "Safe shutdown proxy client " + client.Details, client);
        }

        /// <summary>
        /// Connects clients then trys safe shutdown for each item; finally, disconnects clients
        /// </summary>
        protected override void DoTheWork ()
        {
            // Children run in ChildList order, one call after another.
            foreach (WorkElement we in this.ChildList)
                we.Run();
        }
    }
}
