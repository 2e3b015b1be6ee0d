/*
 * Abstract base for manual routing session services, binding the generic service base to the
 * manual session context and routing callback types and relaying status messages to clients.
 */
namespace RoutingEngine.ClientServices
{
    using PRIRORA.IONet;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkUtils.Platform;
    using PRIRORA.RemotingFramework;
    using PRIRORA.Routing.Remote;
    using PRIRORA.Routing.Remote.Routing;
    using PRIRORA.RoutingEngine.ClientServices.Routing;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal abstract class ManualRoutingSessionServiceBase : BaseService<ManualRoutingSessionContext, IRoutingServiceCallback>, IRoutingService, IMultipleSessionService, IKeepAlive, ISubscribesServiceCallbacks
    {
        protected ManualRoutingSessionServiceBase(string name, SeverityTraceSource trace) : base(name, trace)
        {
        }
        public override void SendMessage(MsgEventArgs message)
        {
            // MakeAnnouncement invokes ProcessMessage with the same message on each callback it
            // reaches.
            MakeAnnouncement(callback => callback.ProcessMessage(message));
        }
    }
}
