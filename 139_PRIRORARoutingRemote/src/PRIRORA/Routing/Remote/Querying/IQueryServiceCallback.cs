using System.ServiceModel;
using PRIRORA.NetworkTypes;

namespace PRIRORA.Routing.Remote.Querying
{
    /// <summary>
    /// Implemented by the client of an <see cref="IQueryService"/>: the results of its sessions,
    /// each call naming the session it is for. (The routing view models, 140.)
    /// </summary>
    public interface IQueryServiceCallback
    {
        [OperationContract]
        void ProcessMessage(MsgEventArgs e);

        /// <summary>
        /// The results for the subjects of the session.
        /// </summary>
        [OperationContract]
        void HandleQueryResults(SubjectCollection subjects, SubjectAndQueryResults[] results, int sessionId);

        [OperationContract]
        void HandleRefreshedResults(SubjectAndQueryResults[] results, int sessionId);

        [OperationContract]
        void HandleRemovedResults(SubjectAndQueryResults[] results, int sessionId);

        [OperationContract]
        void HandleRefreshedSubjects(SubjectCollection subjects, int sessionId);

        [OperationContract]
        void HandleIsSessionBusyChanged(bool isBusy, int sessionId);
    }
}
