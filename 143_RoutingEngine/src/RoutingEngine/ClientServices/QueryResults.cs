using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.UtilsLib;

namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Holds the results of a query together with a flattened lookup of them by address.
    /// </summary>
    internal sealed class QueryResults : IEnumerable<RoutingQueryResult>
    {
        /// <summary>
        /// Shared by all instances and bumped with a plain ++, so ids are only unique as long as
        /// construction is not concurrent.
        /// </summary>
        private static ulong nextId;

        private RoutingQueryResult[] results;
        private Dictionary<Address, RoutingQueryResult> flattenedResults;
        private readonly ulong id;
        private readonly int sessionId;
        private readonly Query query;
        /// <summary>
        /// Starts unset; lookups through FindResult wait on it until the flattened lookup has
        /// been built.
        /// </summary>
        private readonly ManualResetEvent flattenedReady = new ManualResetEvent(false);

        /// <summary>
        /// Runs the background builds one at a time, as appending or removing results may start
        /// one while another is running.
        /// </summary>
        private readonly object flattenLock = new object();

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="query">Query producing the results.</param>
        /// <param name="sessionId">Session the results belong to.</param>
        public QueryResults(Query query, int sessionId = 0)
        {
            PriroraAssert.Assert(query != null, "query != null");
            id = nextId++;
            this.sessionId = sessionId;
            this.query = query;
        }

        /// <summary>
        /// Runs the query and starts building the flattened lookup.
        /// </summary>
        public void RunQuery()
        {
            // The event is reset before the results are replaced, so a lookup made during the
            // rebuild waits instead of reading the old lookup.
            flattenedReady.Reset();
            results = SequenceExtensions.ToNewArray<RoutingQueryResult>(Query.Run());
            // This does not wait for the build: BuildFlattenedResults is async void and returns at
            // its first await, while flattening continues on a pool thread.
            BuildFlattenedResults();
        }

        /// <summary>
        /// Appends results.
        /// </summary>
        public void AppendResults(IEnumerable<RoutingQueryResult> added)
        {
            // Appending makes a new array and rebuilds the flattened lookup, so lookups by
            // address wait for it and then see these results.
            var list = new List<RoutingQueryResult>(results);
            list.AddRange(added);
            results = list.ToArray();
            flattenedReady.Reset();
            BuildFlattenedResults();
        }

        /// <summary>
        /// Removes results.
        /// </summary>
        public void RemoveResults(IEnumerable<RoutingQueryResult> removed)
        {
            var list = new List<RoutingQueryResult>(results);
            foreach (RoutingQueryResult result in removed)
            {
                // Remove takes out only the first equal item, and items not present are ignored.
                // As with appending, the flattened lookup is rebuilt.
                list.Remove(result);
            }
            results = list.ToArray();
            flattenedReady.Reset();
            BuildFlattenedResults();
        }

        private async void BuildFlattenedResults()
        {
            try
            {
                await Task.Run(() => { lock (flattenLock) FlattenResults(); }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                // A failed build leaves no lookup, and FindResult then returns null.
                flattenedResults = null;
            }
            finally
            {
                // Set on every exit, so FindResult never waits forever.
                flattenedReady.Set();
            }
        }

        private void AddFlattened(Dictionary<Address, RoutingQueryResult> flattened, IEnumerable<RoutingQueryResult> nested)
        {
            foreach (RoutingQueryResult result in nested)
            {
                // The indexer overwrites, so when two nodes share an address the one visited last
                // wins.
                flattened[result.Address] = result;
                // As at the top level in FlattenResults, a null Nested is not recursed into.
                if (result.Nested != null && result.Nested.Count > 0)
                {
                    AddFlattened(flattened, result.Nested);
                }
            }
        }

        public ulong Id
        {
            get { return id; }
        }

        public int SessionId
        {
            get { return sessionId; }
        }

        private Query Query
        {
            get { return query; }
        }

        private DomainsManager DomainsManager
        {
            get { return NetManager.Instance.Domains; }
        }

        /// <summary>
        /// Looks up the result for an address, waiting until the flattened lookup is ready.
        /// </summary>
        /// <param name="address">Address to look up.</param>
        /// <returns>Result or null.</returns>
        public RoutingQueryResult FindResult(Address address)
        {
            // This blocks the caller with no timeout until the first flatten after construction or
            // after RunQuery has finished.
            flattenedReady.WaitOne();
            if (flattenedResults == null)
            {
                PriroraAssert.Fail("Flattened results are not ready.");
                return null;
            }

            RoutingQueryResult result;
            if (flattenedResults.TryGetValue(address, out result))
            {
                return result;
            }
            return null;
        }

        private Address GetOriginalAddress(Address address)
        {
            // If the redirector finds no original domain, the address is used as given.
            return DomainsManager.Redirector.GetOriginalDomain(address)?.Address ?? address;
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteMade(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            Query currentQuery = Query;
            if (currentQuery == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteMade(route, currentQuery.Subjects, GetRelatedResults(route));
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteUnmade(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            Query currentQuery = Query;
            if (currentQuery == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteUnmade(route, currentQuery.Subjects, GetRelatedResults(route));
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteMadeWithinDomain(Route route, Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            PriroraAssert.Assert(subjectDomain != null, "subjectDomain is null");
            // GetResultsForRouteMadeWithinDomain and GetResultsForRouteMadeOutsideDomain split on the same IsWithin test: the first goes
            // on only when it is true, the second only when it is false.
            if (!QueryResultStatusUpdater.IsWithin(route, subjectDomain))
            {
                return new RoutingQueryResult[0];
            }
            if (Query == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteMadeWithinDomain(route, GetRelatedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteMadeOutsideDomain(Route route, Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            PriroraAssert.Assert(subjectDomain != null, "subjectDomain is null");
            if (QueryResultStatusUpdater.IsWithin(route, subjectDomain))
            {
                return new RoutingQueryResult[0];
            }
            if (Query == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteMadeOutsideDomain(route, GetRelatedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteUnmadeWithinDomain(Route route, Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            // Here a null subjectDomain skips the test and is passed on as it is; GetResultsForRouteUnmadeOutsideDomain
            // below flips the same test.
            if (subjectDomain != null && !QueryResultStatusUpdater.IsWithin(route, subjectDomain))
            {
                return new RoutingQueryResult[0];
            }
            if (Query == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteUnmadeWithinDomain(route, GetRelatedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> GetResultsForRouteUnmadeOutsideDomain(Route route, Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            if (subjectDomain != null && QueryResultStatusUpdater.IsWithin(route, subjectDomain))
            {
                return new RoutingQueryResult[0];
            }
            Query currentQuery = Query;
            if (currentQuery == null)
            {
                return new RoutingQueryResult[0];
            }
            return QueryResultStatusUpdater.UpdateForRouteUnmadeOutsideDomain(route, currentQuery.Subjects, GetRelatedResults(route), subjectDomain);
        }

        /// <summary>
        /// Yields the results for the domain a route refers to and for its aliases.
        /// </summary>
        private IEnumerable<RoutingQueryResult> GetRelatedResults(Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");
            Query currentQuery = Query;
            if (currentQuery == null)
            {
                yield break;
            }

            // Address.FullyMasked means the route gives no usable address for these subjects, so
            // nothing is yielded.
            Address address = QueryResultStatusUpdater.GetFarEndAddress(route, currentQuery.Subjects);
            if (address == Address.FullyMasked)
            {
                yield break;
            }

            Address originalAddress = GetOriginalAddress(address);
            DomainsManager domainsManager = DomainsManager;
            if (domainsManager == null)
            {
                yield break;
            }

            Domain domain = domainsManager.GetDomain(originalAddress);
            if (domain == null)
            {
                yield break;
            }

            // The result for the original address comes first, then the one from AliasedBy, then
            // the one from Aliasing. Each is yielded only if the lookup has an entry for it.
            RoutingQueryResult result = FindResult(originalAddress);
            if (result != null)
            {
                yield return result;
            }

            Router router = currentQuery.Router;
            // The cast yields null for a domain that is not a Component, and that ends the
            // sequence after the direct result.
            domain = router == null ? null : RoutingAssignerExt.GetParentIfOnlyChild(router, domain as Component);
            if (domain == null)
            {
                yield break;
            }

            Address aliasedBy = domain.AliasedBy;
            if (aliasedBy != Domain.NoAlias)
            {
                RoutingQueryResult aliasedByResult = FindResult(aliasedBy);
                if (aliasedByResult != null)
                {
                    yield return aliasedByResult;
                }
            }

            Address aliasing = domain.Aliasing;
            if (aliasing != Domain.NoAlias)
            {
                RoutingQueryResult aliasingResult = FindResult(aliasing);
                if (aliasingResult != null)
                {
                    yield return aliasingResult;
                }
            }
        }

        public IEnumerator<RoutingQueryResult> GetEnumerator()
        {
            // This reads the array current at the time the loop starts, so appending or removing
            // while enumerating does not change an enumeration already underway.
            foreach (RoutingQueryResult result in results)
            {
                yield return result;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private void FlattenResults()
        {
            // The capacity only counts top-level results, so the dictionary grows when nested
            // results are added. The lookup is published only once it is complete.
            RoutingQueryResult[] current = results;
            var flattened = new Dictionary<Address, RoutingQueryResult>(current.Length);
            foreach (RoutingQueryResult result in current)
            {
                flattened[result.Address] = result;
                if (result.Nested != null)
                {
                    AddFlattened(flattened, result.Nested);
                }
            }
            flattenedResults = flattened;
        }
    }
}
