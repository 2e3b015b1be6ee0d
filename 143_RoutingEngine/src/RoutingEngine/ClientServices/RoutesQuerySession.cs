/*
 * A query session whose results are routes. It registers itself in a static table of active
 * sessions between Begin and End, and builds RoutesQuery instances for its subjects. When routes
 * are made or unmade, it walks the last query results per subject. For each route within that
 * subject's domain, it resolves the domain at the route's other end, gathers the nested results
 * for it, and appends them to or removes them from the subject's results, returning one entry per
 * subject.
 */
using System.Collections.Generic;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using Route = PRIRORA.RoutingEngine.Route;

namespace RoutingEngine.ClientServices
{
    #region QuerySession

    /// <summary>
    /// Represents a routing query that results in routes from which we can derive domains.
    /// </summary>
    internal sealed class RoutesQuerySession : QuerySessionBase
    {
        /// <summary>
        /// Guards the sessions that are currently active, keyed by session id.
        /// </summary>
        private static readonly object RoutesQuerySessionsLock = new object();

        /// <summary>
        /// Holds every session between Begin and End, keyed by Id; all reads and
        /// writes take RoutesQuerySessionsLock.
        /// </summary>
        private static readonly Dictionary<int, RoutesQuerySession> ActiveRoutesQuerySessions =
            new Dictionary<int, RoutesQuerySession>();

        internal RoutesQuerySession(ISessionContext sessionContext, int sequenceNumber,
            SubjectsToDomainsMapper subjectsToDomainsMapper)
            : base(sessionContext, sequenceNumber, subjectsToDomainsMapper)
        {
        }

        /// <summary>
        /// The snapshot is taken under the lock into a new dictionary, so callers can enumerate it
        /// while sessions begin and end on other threads.
        /// </summary>
        internal static Dictionary<int, SubjectCollection> GetInputSubjectsOfCurrentSessions
        {
            get
            {
                Dictionary<int, SubjectCollection> sessionIdToInputSubjects =
                    new Dictionary<int, SubjectCollection>();
                lock (RoutesQuerySessionsLock)
                {
                    foreach (KeyValuePair<int, RoutesQuerySession> keyValuePair in ActiveRoutesQuerySessions)
                    {
                        sessionIdToInputSubjects[keyValuePair.Key] = keyValuePair.Value.InputSubjects;
                    }
                }

                return sessionIdToInputSubjects;
            }
        }

        protected override Query CreateQuery(QuerySubjects x)
        {
            return new RoutesQuery(x, this.Context.RoutingContext);
        }

        protected override List<SubjectAndQueryResults> GetResultsForRoutesMade(IEnumerable<Route> routes,
            out List<SubjectAndQueryResults> precomputedResults)
        {
            // Precomputed results are always null here. The full list comes from ProcessResults
            // with doingQuery true, which appends.
            precomputedResults = null;
            return ProcessResults(routes, true);
        }

        protected override List<SubjectAndQueryResults> GetResultsForRoutesUnmade(IEnumerable<Route> routes,
            out List<SubjectAndQueryResults> precomputedTraces)
        {
            // Same path with doingQuery false, so the matching results are removed instead of
            // appended.
            precomputedTraces = null;
            return ProcessResults(routes, false);
        }

        private List<SubjectAndQueryResults> ProcessResults(IEnumerable<Route> routesArg, bool doingQuery)
        {
            // Materialised once because the routes are walked again for every subject.
            Route[] routes = SequenceExtensions.ToNewArray<Route>(routesArg);
            QueryResultsTable services = this.LastQueryResults;
            SubjectDomainMap subjectDomainMap = this.SubjectDomainMap;
            // Before any query results or subject map exist there is nothing to update, and null
            // is returned instead of an empty list.
            if (services == null || subjectDomainMap == null) return null;
            var results = new List<SubjectAndQueryResults>();
            DomainRedirector redirector = NetManager.Instance.Domains.Redirector;
            foreach (KeyValuePair<Subject, QueryResults> kvp in services)
            {
                List<RoutingQueryResult> subjectResults = new List<RoutingQueryResult>();
                Subject subject = kvp.Key;
                QueryResults routingServices = kvp.Value;
                Domain subjectDomain = subjectDomainMap.GetDomain(subject);
                QuerySubjects subjectAsQuerySubject = QuerySubjects.BuildFromDomain(subjectDomain);
                foreach (Route route in routes)
                {
                    // Only routes within the subject's domain matter; other routes leave this
                    // subject's results unchanged.
                    if (QueryResultStatusUpdater.IsWithin(route, subjectDomain))
                    {
                        // The far end is taken relative to the subject: a source-address subject
                        // looks at the route's destination, otherwise at its source. The
                        // redirector then maps that address to its original domain.
                        Domain other = redirector.GetOriginalDomain(subjectDomain.Address.IsSource
                            ? route.Destination.Address
                            : route.Source.Address);
                        List<RoutingQueryResult> queryResults = new List<RoutingQueryResult>();
                        RoutesQuery.GetOrAddNestedResults(other, queryResults, subjectAsQuerySubject);
                        // The same results go either to AppendResults (query path) or to RemoveResults
                        // (test path); both paths keep them in the returned list.
                        if (doingQuery)
                            routingServices.AppendResults(queryResults);
                        else
                            routingServices.RemoveResults(queryResults);
                        subjectResults.AddRange(queryResults);
                    }
                }

                // Every subject gets an entry, with an empty result array when no route touched
                // it, tagged with its results' Id.
                results.Add(new SubjectAndQueryResults(subject, subjectResults.ToArray(), routingServices.Id));
            }

            return results;
        }

        public override bool Begin(SubjectCollection inputSubjects)
        {
            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "RoutesQuerySession.Begin");
            lock (RoutesQuerySessionsLock)
            {
                // The session is registered before base.Begin runs and whatever it returns. The
                // indexer replaces any entry with the same Id.
                ActiveRoutesQuerySessions[this.Id] = this;
            }

            return base.Begin(inputSubjects);
        }

        public override void End()
        {
            TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Verbose, 0,
                "RoutesQuerySession.End");
            lock (RoutesQuerySessionsLock)
            {
                // Removing an Id that is absent is a no-op, so this step does not throw for a
                // session that was never begun.
                ActiveRoutesQuerySessions.Remove(this.Id);
            }

            base.End();
        }

        protected override bool GenerateClient
        {
            get { return true; }
        }
    }

    #endregion
}
