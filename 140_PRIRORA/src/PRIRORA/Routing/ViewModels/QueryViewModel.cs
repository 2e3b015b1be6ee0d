using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.UIFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// A view model over one session of a routing query service. <see cref="Run"/> starts the
    /// session for a set of subjects and <see cref="Stop"/> ends it; the service's answers for the
    /// session come back, through the shared <see cref="QueryServiceClient{TService}"/>, to
    /// BuildResults, RefreshInResults, RemoveFromResults, RefreshSubjects and RefreshIsSessionBusy.
    /// </summary>
    public abstract class QueryViewModel<TService> : ViewModel
        where TService : class, IQueryService
    {
        private readonly QueryServiceClient<TService> serviceClient;
        private readonly int sessionId;

        protected QueryViewModel(QueryServiceClient<TService> serviceClient)
        {
            PriroraAssert.Assert(serviceClient != null, "serviceClient is null");
            this.serviceClient = serviceClient;
            sessionId = serviceClient.AddSession(this);
        }

        /// <summary>
        /// The id of this view model's session on the service.
        /// </summary>
        public int SessionId => sessionId;

        /// <summary>
        /// Starts (or restarts) this view model's session for the subjects.
        /// </summary>
        public void Run(SubjectCollection subjects)
        {
            PriroraAssert.Assert(subjects != null, "subjects is null");
            serviceClient.EnsureConnected();
            // The service copies a session's options onto the session when it starts it, so they
            // are sent first, on the same queue.
            ResolveProcessAndDeleteImage();
            serviceClient.AccessService(service => service.StartSession(subjects, sessionId));
        }

        /// <summary>
        /// Ends this view model's session; no more answers come for it.
        /// </summary>
        public void Stop()
        {
            serviceClient.AccessService(service => service.StopSession(sessionId));
        }

        /// <summary>
        /// How the service groups the results of this view model's session.
        /// </summary>
        protected void SetResultsGroupingMode(GroupingMode groupingMode)
        {
            serviceClient.AccessService(service => service.SetResultsGroupingMode(groupingMode, sessionId));
        }

        /// <summary>
        /// Called before each start of the session, so that a view model can set its session's
        /// options.
        /// </summary>
        internal virtual void ResolveProcessAndDeleteImage()
        {
        }

        /// <summary>The service's results for the subjects of the session.</summary>
        public abstract void BuildResults(SubjectCollection subjects, SubjectAndQueryResults[] subjectAndQueryResults);

        /// <summary>Results of the session that changed.</summary>
        public abstract void RefreshInResults(SubjectAndQueryResults[] refreshedResults);

        /// <summary>Results of the session that went away.</summary>
        public abstract void RemoveFromResults(SubjectAndQueryResults[] removedResults);

        /// <summary>The session's subjects, as the service now has them.</summary>
        public abstract void RefreshSubjects(SubjectCollection subjects);

        /// <summary>Whether the service is busy working out the session's results.</summary>
        public abstract void RefreshIsSessionBusy(bool isSessionBusy);

        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    serviceClient.RemoveSession(sessionId);
                }
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
    }
}
