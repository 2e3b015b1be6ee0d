using System.ServiceModel;

namespace PRIRORA.Routing.Remote
{
    /// <summary>
    /// A service that holds several sessions, each under the id its client gives.
    /// (The routing services; their client is 138's auto-routing trigger function.)
    /// </summary>
    [ServiceContract]
    public interface IMultipleSessionService
    {
        /// <summary>
        /// Starts session sessionId for the subjects; false when it could not be started.
        /// </summary>
        [OperationContract]
        bool StartSession(SubjectCollection subjects, int sessionId);

        /// <summary>
        /// Ends session sessionId; nothing more is reported for it.
        /// </summary>
        [OperationContract]
        void StopSession(int sessionId);
    }
}
