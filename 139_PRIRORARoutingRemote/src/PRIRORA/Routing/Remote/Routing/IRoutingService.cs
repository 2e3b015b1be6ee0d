using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;

namespace PRIRORA.Routing.Remote.Routing
{
    /// <summary>
    /// What every routing service of the routing engine (143's manual and auto routing services)
    /// is: a service of several sessions whose messages go back to the
    /// <see cref="IRoutingServiceCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IRoutingServiceCallback))]
    public interface IRoutingService : IMultipleSessionService, ISubscribesServiceCallbacks, IKeepAlive
    {
    }
}
