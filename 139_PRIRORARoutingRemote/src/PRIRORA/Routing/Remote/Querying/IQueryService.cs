using System.ServiceModel;
using PRIRORA.IONet;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;

namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// A routing query service: it works out, per session, the routing query results of the
    /// session's subjects and reports them to the subscribed <see cref="IQueryServiceCallback"/>.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IQueryServiceCallback))]
    public interface IQueryService : IMultipleSessionService, ISubscribesServiceCallbacks, IKeepAlive
    {
        /// <summary>
        /// How the results of the session are grouped; set before the session starts.
        /// </summary>
        [OperationContract]
        void SetResultsGroupingMode(GroupingMode groupingMode, int sessionId);
    }

    /// <summary>
    /// The routes query service: what is routed to the subjects.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IQueryServiceCallback))]
    public interface IRoutesQueryService : IQueryService
    {
    }

    /// <summary>
    /// The routing query service: the domains the subjects can be routed to.
    /// </summary>
    [ServiceContract(CallbackContract = typeof(IQueryServiceCallback))]
    public interface IRoutingQueryService : IQueryService
    {
        /// <summary>
        /// The address of the domain the subject stands for; fully masked when it stands for none.
        /// </summary>
        [OperationContract]
        Address GetSubjectDomainAddress(Subject subject);
    }
}
