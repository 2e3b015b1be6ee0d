using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote.Routing;
using PRIRORA.Severity;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// The client of the manual routing service that one <see cref="ManualRoutingViewModel"/>
    /// routes through. It connects when first asked to.
    /// </summary>
    public sealed class ManualRoutingServiceClient : ServiceClient<IManualRoutingService, IRoutingServiceCallback>
    {
        private readonly object syncRoot = new object();

        public ManualRoutingServiceClient()
            : base(new SeverityTraceSource("ManualRoutingServiceClient"))
        {
        }

        internal void EnsureConnected(ServiceClientContext context)
        {
            lock (syncRoot)
            {
                if (!ServiceIsReady)
                {
                    ConnectToService(new Callback(this), context);
                }
            }
        }

        internal sealed class Callback : ServiceCallback<IManualRoutingService>, IRoutingServiceCallback
        {
            private readonly ManualRoutingServiceClient client;

            public Callback(ManualRoutingServiceClient client)
            {
                this.client = client;
            }

            public void ProcessMessage(MsgEventArgs e)
            {
                client.Trace.TraceEvent(TraceEventType.Information, 0, "Message from the service: {0}", e);
            }
        }
    }
}
