using System.ServiceModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// Implemented by the client of the <see cref="IAutoRouteQueryService"/>.
    /// </summary>
    public interface IAutoRouteQueryServiceCallback
    {
        [OperationContract]
        void ProcessMessage(MsgEventArgs e);

        /// <summary>
        /// The auto-routes of the session's subjects, once worked out.
        /// </summary>
        [OperationContract]
        void HandleQueryResults(SubjectCollection subjects, SubjectAndAutoRoutes[] autoRouteSets);

        [OperationContract]
        void HandleRefreshedResults(SubjectAndAutoRoutes[] autoRouteSets);

        [OperationContract]
        void HandleRemovedResults(SubjectAndAutoRoutes[] autoRouteSets);
    }
}
