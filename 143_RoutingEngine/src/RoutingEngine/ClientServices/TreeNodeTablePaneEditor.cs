using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;

using PRIRORA.IONet.Querying;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.RoutingEngine.WorkProcessing;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Session for manual routing. While a session runs, it is registered in a process-wide table
    /// so that other code can see the active requests.
    /// </summary>
    internal sealed class TreeNodeTablePaneEditor : OptionsSetPaneEditor
    {
        /**********************************************************************************
         *      State:                                                          *
         *      **********/
        private readonly ISpecifiesGroupNames groupNamesSpecifier;
        /******************************************* End State ************************************/

        /************************************************************************************************
         *      Methods:                                                                                        *
         ***********************************************************************************************/
        internal TreeNodeTablePaneEditor(ISessionContext context, int id, SubjectsToDomainsMapper subjectsMapper,
            ISpecifiesGroupNames groupNames) : 
            base(context, id, subjectsMapper)
        {
            // Only the context and the mapper are asserted. The group-name specifier may be null,
            // and the query builder allows for that.
            PriroraAssert.Assert(context != null, "context != null");
            PriroraAssert.Assert(subjectsMapper != null, "subjectsMapper != null");

            groupNamesSpecifier = groupNames;
        }

        /// <summary>Currently running requests</summary>
        /// <remarks>
        ///     For routing request, we need to track whether there is one running, for governing whether or not to reject a 
        ///     Give/TakeSupport request.  We emit a verbose message that there's an active, running request when receiving the
        ///     StartRouting() call and do the same for it's StopRouting() call.
        /// </remarks>
        private static readonly Object runningLock = new Object();
        /// <summary>
        /// Static and shared across all sessions, keyed by session Id. Every access must hold
        /// runningLock. A repeated Id overwrites the earlier entry.
        /// </summary>
        private static readonly Dictionary<Int32, TreeNodeTablePaneEditor> runningSessions
            = new Dictionary<Int32, TreeNodeTablePaneEditor>();

        /// <summary>
        ///     Gets a copy of the current routing requests.
        /// </summary>
        static internal Dictionary<Int32, SubjectCollection> NavigateCondition
        {
            get
            {
                // The new dictionary is filled under the lock, so callers can enumerate it without
                // racing concurrent Begin or End calls.
                var requests = new Dictionary<Int32, SubjectCollection>();
                lock (runningLock)
                {
                    foreach (KeyValuePair<Int32, TreeNodeTablePaneEditor> session in runningSessions)
                    {
                        requests[session.Key] = session.Value.InputSubjects;
                    }
                }
                return requests;
            }
        }

        protected override List<SubjectAndQueryResults> ToggleMethod(IEnumerable<Route> routes
            , out List<SubjectAndQueryResults> nonSubjectResults)
        {
            // True means routing (adding routes). False means unrouting.
            return UpdateDatabase(routes, true, out nonSubjectResults);
        }

        protected override List<SubjectAndQueryResults> DisableDisk(IEnumerable<Route> routes
            , out List<SubjectAndQueryResults> nonSubjectResults)
        {
            return UpdateDatabase(routes, false, out nonSubjectResults);
        }

        private List<SubjectAndQueryResults> UpdateDatabase(IEnumerable<Route> routes, Boolean routing
            , out List<SubjectAndQueryResults> nonSubjectResults)
        {
            // This holder carries the state into the parallel callback. Both result lists are
            // shared between worker threads and are locked on each add.
            AssemblyAttributePaneEditor lambdaVariable = new AssemblyAttributePaneEditor();
            lambdaVariable.owner = this;
            lambdaVariable.routing = routing;
            lambdaVariable.routes = routes;
            var subsAndResults = LastQueryResults.ConnectDevice;

            // Capacity is one entry per subject. Subjects with no results add nothing, so the
            // lists may end up shorter.
            lambdaVariable.subjectResults = new List<SubjectAndQueryResults>(subsAndResults.Count);
            lambdaVariable.nonSubjectResults = new List<SubjectAndQueryResults>(subsAndResults.Count);
            // Runs one callback per subject in parallel and blocks until all have finished. The
            // order of results is therefore not deterministic.
            Parallel.ForEach(subsAndResults, lambdaVariable.OpenSolution);
            // Copied only after ForEach has returned, so no worker is still adding to the list.
            nonSubjectResults = new List<SubjectAndQueryResults>(lambdaVariable.nonSubjectResults);
            return lambdaVariable.subjectResults;
        }

        protected override Query ProcessBookmark(QuerySubjects subjects)
        {
            var query = new ManualRoutablesQuery(subjects, Context.RoutingContext)
            {
                GroupingMode = GroupingMode,
                Filters =
                {
                    GroupNames = groupNamesSpecifier?.GroupNames != null
                        ? new HashSet<String>(groupNamesSpecifier.GroupNames) : new HashSet<String>(),
                    AddressingScope = AddressingScope,
                    LayerFilter = Layers,
                    TagFilters = TagFilters
                }
            };
            // CarriedSignals is set only when a signal filter exists. With Signals.None the query
            // keeps its default.
            if (Signals != PRIRORA.IONet.Signals.None)
            {
                query.Filters.CarriedSignals = Signals;
            }
            return query;
        }

        public override Boolean DisconnectNode(SubjectCollection subjects)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ManualRoutingQuerySession.Begin");

            lock (runningLock)
            {
                // The session is registered before base processing starts, so it shows up as
                // running while that processing is underway.
                runningSessions[Id] = this;
            }
            return base.DisconnectNode(subjects);
        }

        public override void GenerateConfig()
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "ManualRoutingQuerySession.End");

            lock (runningLock)
            {
                // The session is unregistered before base teardown. Removing an Id that is not
                // present is a no-op.
                runningSessions.Remove(Id);
            }
            base.GenerateConfig();
        }

        /// <summary>
        ///     Stores the results of a manual routing session.
        /// </summary>
        private sealed class AssemblyAttributePaneEditor
        {
            //  Instance Field(s)...
            public TreeNodeTablePaneEditor owner;

            public Boolean routing;

            public IEnumerable<Route> routes;

            public List<SubjectAndQueryResults> subjectResults;

            public List<SubjectAndQueryResults> nonSubjectResults;


            /// <summary>  
            ///     There are four cases:
            ///     -) Add to the given subject's results.  This is happening when we are 
            ///     unrouting or routing a given subject domain and need to let that subject
            ///     do that work, i.e. we need to add results to that subject query.
            /// 
            ///     -) Mutate the results of any other subject.  This is happening when we
            ///     are unrouting a given subject and need to return those routed results.  
            ///     This is when we are processing the not-associated-with-a-domain results
            ///     with respect to the GivenAddress (if we weren't processing the not-
            ///     associated-with-a-domain results, we'd be in the above case).
            /// 
            ///     -) Include a previously-address-resolved subject.  This is when we're
            ///      given results for a domain (this happens, for example, when we're being 
            ///      run for a newly-inserted IO or when we're being run for an existing IO 
            ///      with new information).  This is the only situation in which we know the
            ///      subject will have it's QuerySubjectResults.NoDomainGiven be false.
            /// 
            ///     -) Include a previously-unaddress-resolved subject.
            /// 
            /// </summary>
            /// <param name="entry"></param>
            internal void OpenSolution(KeyValuePair<Subject, OutlineInfoPaneEditor> entry)
            {
                var subject = entry.Key;
                // The Id travels with every result so the client can pair the results with its
                // query.
                UInt64 id = entry.Value.Id;
                List<RoutingQueryResult> results = new List<RoutingQueryResult>();
                List<RoutingQueryResult> notDomainAssociatedResults = new List<RoutingQueryResult>();
                if (subject == null)
                {
                    // can't do anything with a null subject.
                    return;
                }

                // A missing map or an unmapped subject both give null, and null takes the simpler
                // per-route path below.
                var subjectDomain = owner.SubjectDomainMap?.GetDomain(subject);

                if (routing)
                {
                    // With a known domain, each route is split into the subject's own results and
                    // the results for other subjects.
                    if (subjectDomain != null)
                    {
                        foreach (var route in routes)
                        {
                            results.AddRange(entry.Value.UpdateResultsForSubjectRoute(route, subjectDomain));

                            notDomainAssociatedResults.AddRange(
                                entry.Value.UpdateResultsForNonSubjectRoute(route, subjectDomain));
                        }
                    }
                    else
                    {
                        foreach (var route in routes)
                        {
                            results.AddRange(entry.Value.UpdateResultsForRoutedDomains(route));
                        }
                    }
                }
                else
                {
                    // TakingSupport
                    if (subjectDomain != null)
                    {
                        foreach (var route in routes)
                        {
                            results.AddRange(
                                entry.Value.UpdateDomainsUnroutedFromSubject(route, subjectDomain));

                            notDomainAssociatedResults.AddRange(
                                entry.Value.UpdateDomainsUnroutedFromNonSubject(route, subjectDomain));
                        }
                    }
                    else
                    {
                        foreach (var route in routes)
                        {
                            results.AddRange(entry.Value.UpdateResultsForUnroutedDomains(route));
                        }
                    }
                }

                // A subject with no results adds no entry at all, rather than an entry with an
                // empty array.
                if (results.Count != 0)
                {
                    // Each list is locked on itself because many ForEach workers add to it at the
                    // same time.
                    lock (subjectResults)
                    {
                        subjectResults.Add(new SubjectAndQueryResults(subject, results.ToArray(), id));
                    }
                }
                if (notDomainAssociatedResults.Count != 0)
                {
                    lock (nonSubjectResults)
                    {
                        nonSubjectResults.Add(new SubjectAndQueryResults(subject, notDomainAssociatedResults.ToArray(), id));
                    }
                }
            }
        }
    }
}
