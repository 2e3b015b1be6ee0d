using System.ServiceModel;

namespace PRIRORA.Routing.Remote
{
    /// <summary>
    /// A service that works on one session at a time: starting a session for a set of subjects
    /// replaces the one before. (The auto-route query service; its client is 138's auto-routing
    /// trigger function.)
    /// </summary>
    [ServiceContract]
    public interface IService
    {
        /// <summary>
        /// Starts the session for the subjects; false when it could not be started.
        /// </summary>
        [OperationContract]
        bool StartSession(SubjectCollection subjects);
    }
}
