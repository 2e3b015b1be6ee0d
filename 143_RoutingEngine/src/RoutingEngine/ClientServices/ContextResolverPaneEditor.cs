using PRIRORA.NetworkTypes;
using PRIRORA.Routing.Remote.Routing;
using PRIRORA.Severity;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    ///   Base class for <see cref="ManualRoutingService" /> and <see cref="AutoRoutingService" />.
    /// </summary>
    internal abstract class RoutingServiceBase : SessionServiceBase<ActivityPaneEditor, IRoutingServiceCallback>,
        IRoutingService
    {
        protected RoutingServiceBase(string serviceName, SeverityTraceSource traceSource)
            : base(serviceName, traceSource)
        {
        }

        /// <summary>
        ///   Publishes the specified <see cref="MsgEventArgs" /> to the corresponding local UI.
        /// </summary>
        /// <param name="message">The message</param>
        public override void SendMessage(MsgEventArgs message)
        {
            // The callback runs on the dispatcher thread, so calling this while the session lock
            // is held can deadlock.
            this.MakeAnnouncement(callback => callback.ProcessMessage(message));
        }
    }
}
