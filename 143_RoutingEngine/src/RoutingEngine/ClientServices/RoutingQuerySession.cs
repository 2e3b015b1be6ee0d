/*
 * Provides a manual-route query session built on QuerySessionBase. It adds a process-wide registry
 * of sessions, builds ManualRoutablesQuery objects from the base filter state and an optional
 * group-name source, and splits result changes for made or unmade routes into within-domain and
 * outside-domain lists.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.UtilsLib;


namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Manual-route query session. While between Begin and End it is registered in
    /// a process-wide table keyed by Id.
    /// </summary>
    internal sealed class RoutingQuerySession : QuerySessionBase
    {
        /// <summary>
        /// groupNameSource is not checked and may be null; CreateQuery then uses an empty
        /// group-name set.
        /// </summary>
        internal RoutingQuerySession(
            ISessionContext context,
            int id,
            SubjectsToDomainsMapper subjectsMapper,
            ISpecifiesGroupNames groupNameSource)
            : base(context, id, subjectsMapper)
        {
            PriroraAssert.Assert(context != null, "context != null");
            PriroraAssert.Assert(subjectsMapper != null, "subjectsMapper != null");

            this.groupNameSource = groupNameSource;
        }

        /// <summary>
        /// One lock shared by all instances; it guards activeSessions.
        /// </summary>
        private static readonly object sessionsLock = new object();
        private static readonly Dictionary<int, RoutingQuerySession> activeSessions = new Dictionary<int, RoutingQuerySession>();
        private readonly ISpecifiesGroupNames groupNameSource;

        /// <summary>
        /// Returns a new dictionary filled under the lock. Later Begin or End calls do not add or
        /// remove its keys, though the SubjectCollection values are the same objects the sessions
        /// hold.
        /// </summary>
        internal static Dictionary<int, SubjectCollection> InsertDatabase
        {
            get
            {
                var result = new Dictionary<int, SubjectCollection>();
                lock (sessionsLock)
                    foreach (var kvp in activeSessions)
                        result[kvp.Key] = kvp.Value.InputSubjects;

                return result;
            }
        }

        /// <summary>
        /// Made and unmade routes share CollectResults and differ only in the flag.
        /// </summary>
        protected override List<SubjectAndQueryResults> GetResultsForRoutesMade(IEnumerable<Route> routes, out List<SubjectAndQueryResults> secondaryResults)
        { return CollectResults(routes, true, out secondaryResults); }

        protected override List<SubjectAndQueryResults> GetResultsForRoutesUnmade(IEnumerable<Route> routes, out List<SubjectAndQueryResults> secondaryResults)
        { return CollectResults(routes, false, out secondaryResults); }

        /// <summary>
        /// Expects LastQueryResults to be set, since it is dereferenced before the loop. Each
        /// result entry is handled in parallel, so the output order need not follow the entry
        /// order. Example: a subject mapped to domain D, where one route yields 2 within-D and 1
        /// outside-D results, adds a 2-result item to primary and a 1-result item to secondary,
        /// both with the same results Id.
        /// </summary>
        private List<SubjectAndQueryResults> CollectResults(IEnumerable<Route> routes, bool made, out List<SubjectAndQueryResults> secondaryResults)
        {
            var primary = new List<SubjectAndQueryResults>(LastQueryResults.Entries.Count);
            var secondary = new List<SubjectAndQueryResults>(LastQueryResults.Entries.Count);
            Parallel.ForEach(LastQueryResults.Entries, entry =>
            {
                var subject = entry.Key;
                var resultsId = entry.Value.Id;

                var mainResults = new List<RoutingQueryResult>();
                var extraResults = new List<RoutingQueryResult>();
                // Entries with a null subject add nothing to either list.
                if (subject == null) return;
                var domain = SubjectDomainMap?.GetDomain(subject);
                if (made)
                {
                    // Without a mapped domain there is no split; every result goes to the primary
                    // list.
                    if (domain != null)
                        foreach (var route in routes)
                        {
                            mainResults.AddRange(entry.Value.GetResultsForRouteMadeWithinDomain(route, domain));
                            extraResults.AddRange(entry.Value.GetResultsForRouteMadeOutsideDomain(route, domain));
                        }
                    else
                        foreach (var route in routes)
                            mainResults.AddRange(entry.Value.GetResultsForRouteMade(route));
                }
                else
                {
                    if (domain != null)
                        foreach (var route in routes)
                        {
                            mainResults.AddRange(entry.Value.GetResultsForRouteUnmadeWithinDomain(route, domain));
                            extraResults.AddRange(entry.Value.GetResultsForRouteUnmadeOutsideDomain(route, domain));
                        }
                    else
                        foreach (var route in routes)
                            mainResults.AddRange(entry.Value.GetResultsForRouteUnmade(route));
                }

                // The lock on primary also covers the appends to secondary, because both lists are
                // shared by all the parallel bodies. Empty result sets are never added.
                lock (primary)
                {
                    if (mainResults.Count != 0) primary.Add(new SubjectAndQueryResults(subject, mainResults.ToArray(), resultsId));
                    if (extraResults.Count != 0) secondary.Add(new SubjectAndQueryResults(subject, extraResults.ToArray(), resultsId));
                }
            });

            // Hands the caller a new list holding the secondary items.
            secondaryResults = new List<SubjectAndQueryResults>(secondary);
            return primary;
        }

        protected override Query CreateQuery(QuerySubjects querySubjects)
        {
            // The group names are copied into a new HashSet, so later changes to the source's
            // collection do not change this query's filter.
            var query = new ManualRoutablesQuery(querySubjects, Context.RoutingContext)
            {
                GroupingMode = GroupingMode,
                Filters =
                        {
                            GroupNames = groupNameSource?.GroupNames == null ? new HashSet<string>() : new HashSet<string>(groupNameSource.GroupNames),
                            AddressingScope = AddressingScope,
                            LayerFilter = Layers,
                            TagFilters = TagFilters,
                        },
            };
            // The carried-signals filter is set only when a signal is chosen; with Signals.None
            // the query keeps its own default.
            if (Signals != Signals.None)
                query.Filters.CarriedSignals = Signals;
            return query;
        }


        public override bool Begin(SubjectCollection subjects)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ManualRoutingQuerySession.Begin");
            // The session is registered before base.Begin runs, so it stays listed even if
            // that call returns false.
            lock (sessionsLock) activeSessions[Id] = this;
            return base.Begin(subjects);
        }

        public override void End()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ManualRoutingQuerySession.End");
            // The session leaves the registry before base.End clears its state.
            lock (sessionsLock) activeSessions.Remove(Id);
            base.End();
        }
    }
}
