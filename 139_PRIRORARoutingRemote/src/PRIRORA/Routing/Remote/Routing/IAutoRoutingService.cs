using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote.Querying;

namespace PRIRORA.Routing.Remote.Routing
{
    /// <summary>
    /// Makes the auto-routes that the <see cref="IAutoRouteQueryService"/> found, in one of its
    /// sessions; messages go back to the <see cref="IRoutingServiceCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IRoutingServiceCallback))]
    public interface IAutoRoutingService : IMultipleSessionService, ISubscribesServiceCallbacks, IKeepAlive
    {
        [OperationContract]
        void MakeAutoRoute(AutoRoute[] autoRoutes, int sessionId);
    }
}
