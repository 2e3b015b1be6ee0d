/*
 * Keeps a static registry of active route-query sessions and refreshes each session's cached
 * subject results for a set of routes. DisconnectNode adds the session to a map keyed by Id and
 * GenerateConfig removes it, both under one lock, and NavigateCondition reads a snapshot of that
 * map. ToggleMethod and DisableDisk both run UpdateSubjectResults. That method walks every cached
 * subject and finds the routes that MemoryAttributePaneEditor.SplitFunction accepts for the
 * subject's domain. It gathers the results nested under each route's far endpoint, then appends
 * them to or removes them from that subject's cache.
 */
namespace RoutingEngine.ClientServices
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using PRIRORA.IONet;
    using PRIRORA.IONet.Querying;
    using PRIRORA.Routing.Remote;
    using PRIRORA.Routing.Remote.Querying;
    using PRIRORA.RoutingEngine;
    using PRIRORA.RoutingEngine.ClientServices;
    using PRIRORA.RoutingEngine.ClientServices.Querying;
    using PRIRORA.RoutingEngine.ClientServices.Subjects;
    using PRIRORA.UtilsLib;

    /// <summary>
    /// A routes query session used by subject clients.
    /// </summary>
    internal sealed class MenuSettingsPaneEditor : OptionsSetPaneEditor
    {
        /// <summary>
        /// Shared by all instances and only read or written while holding sessionQueryLock.
        /// </summary>
        private static readonly Dictionary<int, MenuSettingsPaneEditor> subjectSession = new Dictionary<int, MenuSettingsPaneEditor>();
        private static readonly object sessionQueryLock = new object();

        internal MenuSettingsPaneEditor(ISessionContext context, int clientId, SubjectsToDomainsMapper subjectsToDomainsMapper)
            : base(context, clientId, subjectsToDomainsMapper)
        {
        }

        internal static Dictionary<int, SubjectCollection> NavigateCondition
        {
            get
            {
                // A new dictionary is filled under the lock so callers can iterate it without the
                // lock while sessions come and go; its values are whatever InputSubjects returns.
                var subjectsByClientId = new Dictionary<int, SubjectCollection>();
                lock (sessionQueryLock)
                {
                    // Populate the sessions to subjects dictionary.
                    foreach (var sessionSubject in subjectSession)
                    {
                        subjectsByClientId[sessionSubject.Key] = sessionSubject.Value.InputSubjects;
                    }
                }

                return subjectsByClientId;
            }
        }

        protected override Query ProcessBookmark(QuerySubjects subjects)
        {
            return new RoutesQuery(subjects, this.Context.RoutingContext);
        }

        /// <summary>
        /// Passes true so each matching route's results go to AppendResults; viewResult is always null
        /// here.
        /// </summary>
        protected override List<SubjectAndQueryResults> ToggleMethod(IEnumerable<Route> routes, out List<SubjectAndQueryResults> viewResult)
        {
            viewResult = null;
            return UpdateSubjectResults(routes, true);
        }

        /// <summary>
        /// Passes false so each matching route's results go to RemoveResults; viewResult is always
        /// null here.
        /// </summary>
        protected override List<SubjectAndQueryResults> DisableDisk(IEnumerable<Route> routes, out List<SubjectAndQueryResults> viewResult)
        {
            viewResult = null;
            return UpdateSubjectResults(routes, false);
        }

        protected override bool ExtractForm
        {
            get { return true; }
        }

        private List<SubjectAndQueryResults> UpdateSubjectResults(IEnumerable<Route> routes, bool routesMade)
        {
            // Materialized once because the routes are looped over again for every cached subject.
            Route[] holder = routes.ToNewArray();

            var lastQueryResults = this.LastQueryResults;
            var subjectDomainMapping = this.SubjectDomainMap;
            // Without a previous query or a subject-to-domain map there is nothing to update, and
            // the caller gets null rather than an empty list.
            if (lastQueryResults == null || subjectDomainMapping == null)
            {
                return null;
            }

            var resultsForSubject = new List<SubjectAndQueryResults>();
            var redirectsDomains = NetManager.Instance.Domains.Redirector;
            foreach (var subjectToCacheEntry in lastQueryResults)
            {
                var resultsForRoute = new List<RoutingQueryResult>();
                var subject = subjectToCacheEntry.Key;
                var cachedResultsForSubject = subjectToCacheEntry.Value;

                var domain = subjectDomainMapping.GetDomain(subject);
                var subjectQuery = QuerySubjects.BuildFromDomain(domain);

                foreach (var route in holder)
                {
                    if (MemoryAttributePaneEditor.SplitFunction(route, domain))
                    {
                        // The far end of the route is used: the destination when the subject's
                        // address is a source, the source otherwise. That address is mapped
                        // through the redirector to its original domain before querying.
                        var connectedExternalDomain = redirectsDomains.GetOriginalDomain(domain.Address.IsSource ? route.Destination.Address : route.Source.Address);
                        var results = new List<RoutingQueryResult>();
                        // A fresh list per route lets the same results be applied to the cache and
                        // also reported back.
                        RoutesQuery.GetOrAddNestedResults(connectedExternalDomain, results, subjectQuery);
                        if (routesMade)
                        {
                            cachedResultsForSubject.AppendResults(results);
                        }
                        else
                        {
                            cachedResultsForSubject.RemoveResults(results);
                        }
                        resultsForRoute.AddRange(results);
                    }
                }

                // Every cached subject gets an entry, with an empty result array when no route
                // matched it.
                resultsForSubject.Add(new SubjectAndQueryResults(subject, resultsForRoute.ToArray(), cachedResultsForSubject.Id));
            }

            return resultsForSubject;
        }

        public override bool DisconnectNode(SubjectCollection collection)
        {
            this.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RoutesQuerySession.Begin");
            lock (sessionQueryLock)
            {
                // Registered before the base runs; a second call with the same Id overwrites the
                // entry.
                subjectSession[this.Id] = this;
            }

            return base.DisconnectNode(collection);
        }

        public override void GenerateConfig()
        {
            this.TraceSource.TraceEvent(TraceEventType.Verbose, 0, "RoutesQuerySession.End");
            lock (sessionQueryLock)
            {
                // Removed before the base call; an absent Id is simply not found.
                subjectSession.Remove(this.Id);
            }

            base.GenerateConfig();
        }
    }
}
