/*
 * Maintains one auto-route query session: Begin stores a subject collection, maps it to domains
 * and creates a maintainer, and the routing results are then computed lazily or refreshed on
 * callbacks. RunQueries turns the subject-to-domain map into one query per key, runs them (in
 * parallel when there are several) and stores the combined table in LastQueryResults. Route
 * callbacks and finished domain unregistrations call RefreshResults, which re-queries under
 * syncRoot and then compares the old and new tables outside the lock to raise DomainsLost and
 * DomainsDiscovered. End, Dispose and an unregistration of a mapped domain return the session to
 * its inactive state.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying.Maintenance;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;


namespace RoutingEngine.ClientServices
{
    internal sealed class AutoRouteQuerySession :
        DisposableObject,
        IHandlesRoutingServerUpdates,
        IHandlesUpdates,
        IHandlesDomainManagerUpdates
    {

        /// <summary>
        /// Fails the assert on a null context; the mapper is created once here and reused by every
        /// later Begin.
        /// </summary>
        internal AutoRouteQuerySession(ISessionContext sessionContext)
        {
            PriroraAssert.Assert(sessionContext != null, "sessionContext != null");

            Context = sessionContext;
            SubjectsMapper = new AutoRoutingSubjectsToDomainsMapper(sessionContext);
        }

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("AutoRouteQuerySession");
        /// <summary>
        /// Guards the subjects, domain map, cached results and maintainer; Monitor locks are
        /// re-entrant, so the nested locks in End and Dispose do not deadlock.
        /// </summary>
        private readonly object syncRoot = new object();

        private AutoRoutablesQuery CreateQuery(QuerySubjects querySubjects) { return new AutoRoutablesQuery(querySubjects, Context.RoutingContext, false); }


        /// <summary>
        /// Each route change re-runs every query; RefreshResults returns false and does nothing
        /// while no session is active.
        /// </summary>
        public void HandleRoutesMade(System.Collections.Generic.List<Route> routes) { RefreshResults(); }
        public void HandleRoutesUnmade(System.Collections.Generic.List<Route> routes) { RefreshResults(); }

        public void HandleDomainUnregistrationsFinished() { RefreshResults(); }


        public ISessionContext Context { get; private set; }

        private SubjectsToDomainsMapper SubjectsMapper { get; set; }
        /// <summary>
        /// Set by Begin; its IOStyle and Style decide how QuerySubjectsBySubject keys the queries.
        /// </summary>
        private SubjectCollection InputSubjects { get; set; }
        private SubjectDomainMap SubjectDomainMap { get; set; }


        /// <summary>
        /// A session is active exactly when InputSubjects is set, which happens in Begin and
        /// is undone by End and Dispose.
        /// </summary>
        internal bool JoinPath { get { return InputSubjects != null; } }

        /// <summary>
        /// Returns null while inactive; otherwise it builds a fresh collection from the mapped
        /// subjects, or from the input subjects when no domain map exists.
        /// </summary>
        internal SubjectCollection SortCondition
        {
            get
            {
                lock (syncRoot)
                {
                    if (!JoinPath) return null;

                    var subjects = SubjectDomainMap == null ? InputSubjects?.ToArray() ?? new[] { Subject.None }
                        : SubjectDomainMap.Subjects;
                    if (subjects == null)
                    {
                        trace.TraceEvent(TraceEventType.Error, 0, "get_MappedSubjects: subjects is null");
                        return SubjectCollection.Empty;
                    }

                    // Falls back to a domain count of 0 when NetManager has no domain registry.
                    var domainValue = NetManager.Instance.Domains?.GetDomainsCount(SubjectDomainMap) ?? 0;
                    var matchesStyle = SubjectDomainMap.RequiresLocalHostAlias(InputSubjects.IOStyle);
                    return new SubjectCollection(subjects, InputSubjects.IOStyle, InputSubjects.Style, domainValue, matchesStyle, GroupingMode.None);
                }
            }
        }


        public bool HasValidProcessingData { get { return JoinPath; } }

        /// <summary>
        /// Takes no lock of its own and reads InputSubjects directly, so it is only called from
        /// RunQueries under syncRoot while a session is active.
        /// </summary>
        private Dictionary<Subject, QuerySubjects> QuerySubjectsBySubject
        {
            get
            {
                var subject = new Subject(InputSubjects.IOStyle);

                // Without a domain map, one key built from the input IOStyle gets an empty query.
                if (SubjectDomainMap == null) { return new Dictionary<Subject, QuerySubjects>() { { subject, QuerySubjects.GetEmpty(subject.IOStyle) } }; }

                if (SubjectDomainMap.SubjectsList.Count > 0)
                {
                    var subjects = SubjectDomainMap.SubjectsList;
                    var domains = SubjectDomainMap.DomainsList;

                    // In Multiple style, subjects and domains are paired by index, so subjects[2]
                    // is queried against domains[2]; a repeated subject would make Add throw.
                    if (InputSubjects.Style == SubjectStyle.Multiple)
                    {
                        var map = new Dictionary<Subject, QuerySubjects>();
                        for (var i = 0; i < subjects.Count; i++)
                        {
                            var s = subjects[i];
                            var querySubjects = QuerySubjects.BuildFromDomain(domains[i]) ?? QuerySubjects.GetEmpty(s.IOStyle);
                            map.Add(s, querySubjects);
                        }
                        return map;
                    }

                    // Any other style folds all mapped domains into one query keyed by the first
                    // subject.
                    var first = subjects[0];
                    var combined = QuerySubjects.BuildFromDomains(domains) ?? QuerySubjects.GetEmpty(first.IOStyle);
                    return new Dictionary<Subject, QuerySubjects>() { { first, combined } };
                }

                {
                    // With an empty subject list, the domain is looked up for the IOStyle-only key
                    // subject.
                    var s = QuerySubjects.BuildFromDomain(SubjectDomainMap.GetDomain(subject)) ?? QuerySubjects.GetEmpty(subject.IOStyle);
                    return new Dictionary<Subject, QuerySubjects>() { { subject, s } };
                }
            }
        }


        /// <summary>
        /// Runs the queries on first access after Begin or End; if RunQueries builds no query, the
        /// result stays null and the next access tries again.
        /// </summary>
        internal AutoRoutesResultsTable PrintAspect
        {
            get
            {
                lock (syncRoot)
                {
                    if (!JoinPath) return null;
                    if (LastQueryResults == null) RunQueries();
                    return LastQueryResults;
                }
            }
        }

        private AutoRoutesResultsTable LastQueryResults { get; set; }

        private AutoRoutesResultsTable RunQueries()
        {
            // Cleared first so that a run that builds no query leaves null rather than the
            // previous table.
            LastQueryResults = null;
            var queries = new Dictionary<Subject, AutoRouteResultsCache>();
            foreach (var kvp in QuerySubjectsBySubject)
            {
                var query = CreateQuery(kvp.Value);
                if (query != null)
                    queries.Add(kvp.Key, new AutoRouteResultsCache(query));
            }

            // Two or more queries run on the thread pool; a single query runs on the calling
            // thread, still inside syncRoot.
            if (queries.Count > 1) Parallel.ForEach(queries.Values, v => v.Run());
            else queries.Values.FirstOrDefault()?.Run();

            if (queries.Count > 0) LastQueryResults = new AutoRoutesResultsTable(queries);

            return LastQueryResults;
        }


        /// <summary>
        /// Returns false and changes nothing when any element is null; a call while active replaces
        /// the subjects and domain map without ending the session.
        /// </summary>
        public bool Begin(SubjectCollection subjects)
        {
            lock (syncRoot)
            {
                if (subjects.Any(x => x == null))
                {
                    trace.TraceEvent(TraceEventType.Error, 0, "AutoRouteQuerySession.Begin: one or more provided subjects is null");
                    return false;
                }

                InputSubjects = subjects;
                SubjectDomainMap = SubjectsMapper.MapSubjectsToDomains(subjects);
                // Forces the next PrintAspect read or refresh to query again for the new subjects.
                LastQueryResults = null;

                // The maintainer is created only once and kept across repeated Begin calls until
                // End or Dispose.
                if (Maintainer == null) Maintainer = new QuerySessionMaintainer(this, this, Context);
                return true;
            }
        }


        public void End()
        {
            lock (syncRoot)
            {
                // The finally block clears the subjects even if the maintainer's disposal throws,
                // so JoinPath is false afterwards in every case.
                try
                {
                    if (Maintainer != null)
                    {
                        Maintainer.Dispose();
                        Maintainer = null;
                    }
                    LastQueryResults = null;
                }
                finally
                {
                    lock (syncRoot)
                    {
                        InputSubjects = null;
                        SubjectDomainMap = null;
                    }
                }
            }
        }


        /// <summary>
        /// Returns true whenever a session was active, even if nothing changed; the events are
        /// raised after the lock is released, so handlers can call back into the session.
        /// </summary>
        public bool RefreshResults()
        {
            AutoRoutesResultsTable newResults, oldResults;
            lock (syncRoot)
            {
                if (!JoinPath) return false;
                oldResults = LastQueryResults;
                newResults = RunQueries();
            }

            // A concurrent Begin or End between the lock and this call is caught by the JoinPath
            // and FilterCurrent checks in the notify methods.
            RaiseChanges(oldResults, newResults);
            return true;
        }

        /// <summary>
        /// Reads the domain map without the lock; a match ends the whole session, and true tells
        /// the caller it was ended.
        /// </summary>
        public bool HandleDomainUnregistered(Address deregisteredAddress)
        {
            if (SubjectDomainMap?.Domains.Any(d => d.Address.Equals(deregisteredAddress)) == true)
            {
                End();
                return true;
            }
            return false;
        }


        /// <summary>
        /// When no table results, every old result is reported lost; otherwise only the old entries
        /// absent from the new table are lost, and then the whole new table is reported as
        /// refreshed.
        /// </summary>
        private void RaiseChanges(AutoRoutesResultsTable oldResults, AutoRoutesResultsTable newResults)
        {
            if (newResults == null)
            {
                if (oldResults != null) NotifyRemoved(oldResults.ToSubjectAndAutoRoutes());
                return;
            }

            if (oldResults != null) NotifyRemoved(oldResults.ToSubjectAndAutoRoutesDelta(newResults));
            NotifyRefreshed(newResults.ToSubjectAndAutoRoutes());
        }

        /// <summary>
        /// Returns false for an empty input, an inactive session or a missing current table; unlike
        /// NotifyRemoved it never reports unfiltered results.
        /// </summary>
        private bool NotifyRefreshed(IEnumerable<SubjectAndAutoRoutes> refreshedResults)
        {
            PriroraAssert.Assert(refreshedResults != null, "refreshedResults != null");
            var results = refreshedResults.ToArray();
            if (results.Length == 0) return false;

            SubjectAndAutoRoutes[] matching;
            lock (syncRoot)
            {
                if (!JoinPath) return false;
                // Drops any result that no longer belongs to the current table, for example after
                // another refresh replaced it.
                matching = LastQueryResults?.FilterCurrent(results);
                if (matching == null || matching.Length == 0) return false;
            }

            OnDomainsDiscovered(new SubjectAndAutoRoutesCollectionEventArgs(matching));
            return true;
        }

        private bool NotifyRemoved(IEnumerable<SubjectAndAutoRoutes> removedResults)
        {
            PriroraAssert.Assert(removedResults != null, "removedResults != null");
            // Materialised once, because the input is enumerated both for the emptiness check and
            // for the filter.
            var results = removedResults.ToArray();
            if (results.Length == 0) return false;

            SubjectAndAutoRoutes[] matching;
            lock (syncRoot)
            {
                if (!JoinPath) return false;
                // Results made stale by a concurrent re-query are dropped; with no current results
                // (the re-run built no query) every lost result is reported.
                matching = LastQueryResults?.FilterCurrent(results) ?? results;
                if (matching == null || matching.Length == 0) return false;
            }

            OnDomainsLost(new SubjectAndAutoRoutesCollectionEventArgs(matching));
            return true;
        }

        /// <summary>
        /// Name and status changes do not trigger a re-query; only route changes and
        /// unregistrations do.
        /// </summary>
        public void HandleDomainNamesChanged(List<NameChangedEventArgs<Address>> nameChangedEventArgs)
        {

        }

        public void HandleDomainStatusChanged(List<NetworkStatusEventArgs<Address>> networkStatusEventArgs)
        {

        }


        public event EventHandler<SubjectAndAutoRoutesCollectionEventArgs> DomainsDiscovered;
        /// <summary>
        /// Handlers run on the thread that triggered the refresh; with no subscribers nothing
        /// happens.
        /// </summary>
        private void OnDomainsDiscovered(SubjectAndAutoRoutesCollectionEventArgs args) { DomainsDiscovered?.Invoke(this, args); }

        public event EventHandler<SubjectAndAutoRoutesCollectionEventArgs> DomainsLost;
        private void OnDomainsLost(SubjectAndAutoRoutesCollectionEventArgs args) { DomainsLost?.Invoke(this, args); }

        /// <summary>
        /// Everything runs under syncRoot; the maintainer is disposed only on managed disposal,
        /// while the cached results and event subscribers are always dropped.
        /// </summary>
        protected override void Dispose(bool canDisposeManagedResources)
        {
            lock (syncRoot)
            {
                try
                {
                    if (canDisposeManagedResources && Maintainer != null)
                    {
                        Maintainer.Dispose();
                        Maintainer = null;
                    }
                    LastQueryResults = null;
                    DomainsDiscovered = null;
                    DomainsLost = null;
                }
                finally
                {
                    // The nested finally blocks clear the remaining state and still call
                    // base.Dispose even if a step before them throws.
                    lock (syncRoot)
                    {
                        try
                        {
                            InputSubjects = null;
                            SubjectDomainMap = null;
                            Context = null;
                            SubjectsMapper = null;
                        }
                        finally
                        {
                            base.Dispose(canDisposeManagedResources);
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Built in Begin with this session passed as both of its first two arguments, and disposed
        /// in End or Dispose.
        /// </summary>
        private QuerySessionMaintainer Maintainer { get; set; }

    }
}
