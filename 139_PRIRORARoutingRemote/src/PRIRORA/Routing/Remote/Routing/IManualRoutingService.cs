using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;

namespace PRIRORA.Routing.Remote.Routing
{
    /// <summary>
    /// Makes routes by hand for the subjects of one of its sessions (the routing engine's
    /// ManualRoutingService, 143); messages go back to the <see cref="IRoutingServiceCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IRoutingServiceCallback))]
    public interface IManualRoutingService : IMultipleSessionService, ISubscribesServiceCallbacks, IKeepAlive
    {
        /// <summary>
        /// Routes the session's subjects to the addresses they were last routed to; false when the
        /// session has no subjects or nothing to repeat.
        /// </summary>
        [OperationContract]
        bool MakeRoutesToMostRecentAddresses(int operationId, int sessionId);
    }
}
