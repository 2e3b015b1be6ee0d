using PRIRORA.IONet;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.UtilsLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;


namespace RoutingEngine.ClientServices
{
    /// <summary>
    /// Holds one query's results for a session and an address lookup over them, built in the
    /// background and used to find the cached results a route change touches.
    /// </summary>
    internal sealed class OutlineInfoPaneEditor : PRIRORA.RoutingEngine.ClientServices.Querying.IProvidesResultsCache, IEnumerable<RoutingQueryResult>
    {
        /// <summary>
        /// Not thread-safe: the increment is not atomic, so instances built concurrently could
        /// share an id.
        /// </summary>
        private static ulong nextId;


        private RoutingQueryResult[] results;
        private Dictionary<Address, RoutingQueryResult> resultsByAddress;
        private readonly ulong id;
        private readonly int sessionId;
        private readonly Query sourceQuery;
        /// <summary>
        /// Starts unset so FindResult blocks until the first RunQuery has built the lookup.
        /// </summary>
        private readonly ManualResetEvent lookupReady = new ManualResetEvent(false);
        /// <summary>
        /// Runs the background builds one at a time, as AppendResults and RemoveResults may start one
        /// while another is running.
        /// </summary>
        private readonly object lookupLock = new object();



        public OutlineInfoPaneEditor(Query query, int sessionId = 0)
        {
            PriroraAssert.Assert(query != null, "query != null");
            id = nextId++;
            this.sessionId = sessionId;
            sourceQuery = query;
        }




        public void RunQuery()
        {
            // Reset first so lookups made during the rerun wait for the new dictionary instead of
            // reading the old one.
            lookupReady.Reset();
            results = SequenceExtensions.ToNewArray(Query.Run());
            BuildLookupInBackground();
        }


        /// <summary>
        /// Adds to the results list and rebuilds the address lookup in the background.
        /// </summary>
        public void AppendResults(IEnumerable<RoutingQueryResult> added)
        {
            var combined = new List<RoutingQueryResult>(results);
            combined.AddRange(added);
            results = combined.ToArray();
            lookupReady.Reset();
            BuildLookupInBackground();
        }

        /// <summary>
        /// Removes one matching entry per item, by the result type's Equals, and rebuilds the
        /// address lookup in the background.
        /// </summary>
        public void RemoveResults(IEnumerable<RoutingQueryResult> removed)
        {
            List<RoutingQueryResult> remaining = new List<RoutingQueryResult>(results);
            foreach (RoutingQueryResult result in removed)
            {
                remaining.Remove(result);
            }
            results = remaining.ToArray();
            lookupReady.Reset();
            BuildLookupInBackground();
        }


        /// <summary>
        /// async void; an exception thrown by BuildLookup leaves the lookup unset, and lookupReady
        /// is always set so FindResult does not wait indefinitely.
        /// </summary>
        private async void BuildLookupInBackground()
        {
            try
            {
                await Task.Run(() => { lock (lookupLock) BuildLookup(); }).ConfigureAwait(false);
            }
            catch (Exception)
            {
                resultsByAddress = null;
            }
            finally
            {
                lookupReady.Set();
            }
        }


        /// <summary>
        /// Recurses through every level of Nested, so a later result with the same address replaces
        /// an earlier one.
        /// </summary>
        private void AddFlattened(Dictionary<Address, RoutingQueryResult> lookup, IEnumerable<RoutingQueryResult> children)
        {
            foreach (RoutingQueryResult child in children)
            {
                lookup[child.Address] = child;

                // Children with a null or empty Nested are not recursed into.
                if (child.Nested != null && child.Nested.Count > 0)
                    AddFlattened(lookup, child.Nested);
            }
        }

        /// <summary>
        /// Gets a value that uniquely identifies the results for the query that generated this instance.
        /// </summary>
        public ulong Id
        {
            get { return id; }
        }

        /// <summary>
        /// Gets the unique identifier for the proxied query.
        /// </summary>
        public int SessionId
        {
            get { return sessionId; }
        }


        private Query Query
        {
            get { return sourceQuery; }
        }


        private PRIRORA.IONet.Domains.DomainsManager Domains
        {
            get { return NetManager.Instance.Domains; }
        }

        /// <summary>
        /// Attempts to find a cached result with the specified address.
        /// </summary>
        /// <param name="address">
        /// A value that identifies the <see cref="RoutingQueryResult"/> to find.
        /// </param>
        /// <returns>
        /// Returns a <see cref="RoutingQueryResult"/> that has the specified <paramref name="address"/>;
        /// otherwise <c>null</c> if no cached results contained the specified address.
        /// </returns>
        public RoutingQueryResult FindResult(Address address)
        {
            // Blocks until the background build has finished; called before the first
            // RunQuery, this waits indefinitely.
            lookupReady.WaitOne();

            if (resultsByAddress == null)
            {
                PriroraAssert.Fail("Flattened results are not ready.");
                return null;
            }

            RoutingQueryResult ret;
            return resultsByAddress.TryGetValue(address, out ret) ? ret : null;
        }


        /// <summary>
        /// Returns the address unchanged when the redirector knows no original domain for it.
        /// </summary>
        private Address ResolveOriginalAddress(Address address)
        {
            var redirector = Domains.Redirector;
            var orig = redirector.GetOriginalDomain(address);
            return orig?.Address ?? address;
        }


        public IEnumerable<RoutingQueryResult> UpdateResultsForRoutedDomains(PRIRORA.RoutingEngine.Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");

            // The query is set once in the constructor and asserted non-null there, so these null
            // checks only guard a failed assert.
            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateRoutedDomains(route, GetAffectedResults(route));
        }

        public IEnumerable<RoutingQueryResult> UpdateResultsForUnroutedDomains(PRIRORA.RoutingEngine.Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");

            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateUnroutedDomains(route, GetAffectedResults(route));
        }


        public IEnumerable<RoutingQueryResult> UpdateResultsForSubjectRoute(PRIRORA.RoutingEngine.Route route, PRIRORA.IONet.Domains.Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            PriroraAssert.Assert(subjectDomain != null, "subjectDomain is null");

            // Only routes that SplitFunction matches to the subject domain count here; the
            // non-subject variant below takes the opposite case.
            if (!route.SplitFunction(subjectDomain))
                return new RoutingQueryResult[0];

            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateDomainsRoutedToSubject(route, GetAffectedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> UpdateResultsForNonSubjectRoute(PRIRORA.RoutingEngine.Route route, PRIRORA.IONet.Domains.Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");
            PriroraAssert.Assert(subjectDomain != null, "subjectDomain is null");

            if (route.SplitFunction(subjectDomain))
                return new RoutingQueryResult[0];

            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateDomainsRoutedToNonSubjectDomain(route, GetAffectedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> UpdateDomainsUnroutedFromSubject(PRIRORA.RoutingEngine.Route route, PRIRORA.IONet.Domains.Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");

            // A null subject domain skips the filter, so every route is treated as unrouted from
            // the subject.
            if (subjectDomain != null && !route.SplitFunction(subjectDomain))
                return new RoutingQueryResult[0];

            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateDomainsUnroutedFromSubject(route, GetAffectedResults(route), subjectDomain);
        }

        public IEnumerable<RoutingQueryResult> UpdateDomainsUnroutedFromNonSubject(PRIRORA.RoutingEngine.Route route, PRIRORA.IONet.Domains.Domain subjectDomain)
        {
            PriroraAssert.Assert(route != null, "route != null");

            if (subjectDomain != null && route.SplitFunction(subjectDomain))
                return new RoutingQueryResult[0];

            Query query = Query;
            if (query == null)
                return new RoutingQueryResult[0];

            return query.UpdateDomainsUnroutedFromNonSubject(route, GetAffectedResults(route), subjectDomain);
        }


        /// <summary>
        /// Lazy iterator: nothing runs until the caller enumerates, and each FindResult call may
        /// block on the lookup build. A result can be yielded more than once if an alias maps to
        /// the same cached entry.
        /// </summary>
        private IEnumerable<RoutingQueryResult> GetAffectedResults(PRIRORA.RoutingEngine.Route route)
        {
            PriroraAssert.Assert(route != null, "route != null");

            Query query = Query;
            if (query == null)
                yield break;

            // Get the address from the query's subject.
            Address address = route.ListDomain(query);
            // FullyMasked means the query has no inputs or outputs, so no cached result can be
            // affected.
            if (address == Address.FullyMasked)
                yield break;


            // Follow any redirections for the address.
            address = ResolveOriginalAddress(address);


            // Get the domain for the address.
            var domains = Domains;
            if (domains == null)
                yield break;

            PRIRORA.IONet.Domains.Domain domain = domains.GetDomain(address);
            if (domain == null)
                yield break;


            // Get the cached query result for the address of the domain.
            RoutingQueryResult result = FindResult(address);
            if (result != null)
                yield return result;


            PRIRORA.RoutingEngine.Router router = query.Router;
            // The domain is cast to Component; a domain of another type passes null into
            // ConnectNetwork.
            domain = router == null ? null : VectorHelperPaneEditor.ConnectNetwork(router, domain as PRIRORA.IONet.Domains.Component);
            if (domain == null)
                yield break;



            // Get the address aliasing the domain (if it has one).
            Address alias = domain.AliasedBy;
            // Aliases are checked in both directions, so a result cached under either side of an
            // alias pair is updated.
            if (alias != PRIRORA.IONet.Domains.Domain.NoAlias)
            {
                // If there is a cached result for the aliasing address, yield back.
                RoutingQueryResult aliasResult = FindResult(alias);
                if (aliasResult != null)
                {
                    yield return aliasResult;
                }
            }

            // Get the address aliased by the domain (if it has one).
            Address aliasing = domain.Aliasing;
            if (aliasing != PRIRORA.IONet.Domains.Domain.NoAlias)
            {
                // If there is a cached result for the aliased address, yield back.
                RoutingQueryResult aliasingResult = FindResult(aliasing);
                if (aliasingResult != null)
                {
                    yield return aliasingResult;
                }
            }
        }


        /// <summary>
        /// Gets an <see cref="IEnumerator{T}"/> that may be used to enumerate
        /// through the cached <see cref="RoutingQueryResult"/> instances.
        /// </summary>
        /// <returns>
        /// The <see cref="IEnumerator"/> instance used to enumerate.
        /// </returns>
        public IEnumerator<RoutingQueryResult> GetEnumerator()
        {
            // Iterates the array read when enumeration starts; later AppendResults or RemoveResults
            // calls swap in a new array and do not affect it.
            foreach (RoutingQueryResult first in results)
            {
                yield return first;
            }
        }


        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }


        /// <summary>
        /// Top-level results and every level of Nested below them are indexed by address. The
        /// lookup is published only once it is complete.
        /// </summary>
        private void BuildLookup()
        {
            // Build dictionary of results for easy lookups.
            RoutingQueryResult[] current = results;
            var lookup = new Dictionary<Address, RoutingQueryResult>(current.Length);
            foreach (RoutingQueryResult firstResult in current)
            {
                lookup[firstResult.Address] = firstResult;

                if (firstResult.Nested != null)
                {
                    AddFlattened(lookup, firstResult.Nested);
                }
            }
            resultsByAddress = lookup;
        }
    }
}
