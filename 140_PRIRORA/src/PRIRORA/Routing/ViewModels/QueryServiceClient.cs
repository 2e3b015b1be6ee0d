using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Severity;

namespace PRIRORA.Routing.ViewModels
{
    /// <summary>
    /// One client of a routing query service shared by the <see cref="QueryViewModel{TService}"/>s
    /// of the process: each view model holds a session of its own on the service, and the
    /// service's answers are handed to the view model whose session they name. The client
    /// connects when a session is first run.
    /// </summary>
    public sealed class QueryServiceClient<TService> : ServiceClient<TService, IQueryServiceCallback>
        where TService : class, IQueryService
    {
        private readonly ServiceClientContext context;
        private readonly Dictionary<int, QueryViewModel<TService>> sessions = new Dictionary<int, QueryViewModel<TService>>();
        private readonly object syncRoot = new object();
        private int lastSessionId;

        public QueryServiceClient(ServiceClientContext context)
            : base(new SeverityTraceSource("QueryServiceClient." + typeof(TService).Name))
        {
            this.context = context;
        }

        internal int AddSession(QueryViewModel<TService> queryViewModel)
        {
            lock (syncRoot)
            {
                var sessionId = ++lastSessionId;
                sessions[sessionId] = queryViewModel;
                return sessionId;
            }
        }

        internal void RemoveSession(int sessionId)
        {
            lock (syncRoot)
            {
                sessions.Remove(sessionId);
            }
        }

        internal void EnsureConnected()
        {
            lock (syncRoot)
            {
                if (!ServiceIsReady)
                {
                    ConnectToService(new Callback(this), context);
                }
            }
        }

        /// <summary>
        /// The view model of the session, or null (and traced) when it has gone.
        /// </summary>
        private QueryViewModel<TService> GetSession(int sessionId)
        {
            QueryViewModel<TService> queryViewModel;
            lock (syncRoot)
            {
                sessions.TryGetValue(sessionId, out queryViewModel);
            }
            if (queryViewModel == null)
            {
                Trace.TraceEvent(TraceEventType.Verbose, 0, "No view model for session {0}.", sessionId);
            }
            return queryViewModel;
        }

        internal sealed class Callback : ServiceCallback<TService>, IQueryServiceCallback
        {
            private readonly QueryServiceClient<TService> client;

            public Callback(QueryServiceClient<TService> client)
            {
                this.client = client;
            }

            public void ProcessMessage(MsgEventArgs e)
            {
                client.Trace.TraceEvent(TraceEventType.Information, 0, "Message from the service: {0}", e);
            }

            public void HandleQueryResults(SubjectCollection subjects, SubjectAndQueryResults[] results, int sessionId)
            {
                client.GetSession(sessionId)?.BuildResults(subjects, results);
            }

            public void HandleRefreshedResults(SubjectAndQueryResults[] results, int sessionId)
            {
                client.GetSession(sessionId)?.RefreshInResults(results);
            }

            public void HandleRemovedResults(SubjectAndQueryResults[] results, int sessionId)
            {
                client.GetSession(sessionId)?.RemoveFromResults(results);
            }

            public void HandleRefreshedSubjects(SubjectCollection subjects, int sessionId)
            {
                client.GetSession(sessionId)?.RefreshSubjects(subjects);
            }

            public void HandleIsSessionBusyChanged(bool isBusy, int sessionId)
            {
                client.GetSession(sessionId)?.RefreshIsSessionBusy(isBusy);
            }
        }
    }

    /// <summary>
    /// The query service clients the routing view models share: the routes query service (what is
    /// routed to the subjects) and the routing query service (what the subjects can be routed to).
    /// </summary>
    public sealed class QueryServiceClientProvider
    {
        public static readonly QueryServiceClientProvider Instance = new QueryServiceClientProvider();

        private QueryServiceClientProvider()
        {
            RoutedServiceClient = new QueryServiceClient<IRoutesQueryService>(
                new ServiceClientContext(nameof(QueryServiceClientProvider), nameof(IRoutesQueryService)));
            RoutableServiceClient = new QueryServiceClient<IRoutingQueryService>(
                new ServiceClientContext(nameof(QueryServiceClientProvider), nameof(IRoutingQueryService)));
        }

        public QueryServiceClient<IRoutesQueryService> RoutedServiceClient { get; }

        public QueryServiceClient<IRoutingQueryService> RoutableServiceClient { get; }
    }
}
