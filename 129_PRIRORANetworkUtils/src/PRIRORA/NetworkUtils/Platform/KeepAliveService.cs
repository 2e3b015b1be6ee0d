using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using PRIRORA.Severity;

namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// Base of services and callback handlers. A keep-alive needs no answer: receiving it is what
    /// keeps the channel open, so it is only traced.
    /// </summary>
    public abstract class KeepAliveService : IKeepAlive
    {
        static readonly SeverityTraceSource s_trace = new SeverityTraceSource("KeepAliveService");

        public void OneWayKeepAlive(string message)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "OneWayKeepAlive: {0}", message);
        }

        /// <summary>
        /// The address the service call now running came from; null outside a call. Mono gives no remote
        /// endpoint property, but the session channel's remote address.
        /// </summary>
        protected static string GetCallersIpAddress()
        {
            OperationContext context = OperationContext.Current;
            if (context == null)
            {
                return null;
            }
            if (context.IncomingMessageProperties.TryGetValue(RemoteEndpointMessageProperty.Name, out object endpoint))
            {
                return ((RemoteEndpointMessageProperty)endpoint).Address;
            }
            return context.Channel.RemoteAddress?.Uri.Host;
        }
    }
}
