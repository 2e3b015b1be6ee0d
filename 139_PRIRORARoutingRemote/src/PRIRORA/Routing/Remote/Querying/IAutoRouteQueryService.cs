using System.ServiceModel;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;

namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// Works out the auto-routes of the subjects of its session and reports them to the
    /// subscribed <see cref="IAutoRouteQueryServiceCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IAutoRouteQueryServiceCallback))]
    public interface IAutoRouteQueryService : IService, ISubscribesServiceCallbacks, IKeepAlive
    {
        /// <summary>
        /// The subject's name, or null when it names nothing known.
        /// </summary>
        [OperationContract]
        string GetSubjectName(Subject subject);
    }
}
