/*
 * Keeps a client-side copy of server domains, fetched through the NetQueryService and held in a
 * DomainDatabase keyed by Address. A lookup that misses fetches the closest ancestor not yet
 * known, then reads the requested address back from the database, so one fetch can fill in a whole
 * subtree. Global tag references in each fetched domain are resolved through a lookup made from
 * GlobalTagsCache before the domain is added. Server callbacks then keep cached domains current,
 * and every database access happens under a lock on the database object.
 */
using System.Collections.Generic;
using System.Linq;

using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Remote.Tagging;
using PRIRORA.IONet.Tagging;
using PRIRORA.RemotingFramework;
using PRIRORA.UtilsLib;

namespace PRIRORA.IONet.Remote.Domains
{
    public sealed class DomainsCache : ServerDataCache<INetQueryService>
    {
        public DomainsCache(
            IAccessesService<INetQueryService> netQueryServiceAccessor,
            NetQueryServiceCallback netQueryServiceCallback,
            GlobalTagsCache globalTagsCache)
            : base(netQueryServiceAccessor, netQueryServiceCallback)
        {
            PriroraAssert.Assert(netQueryServiceAccessor != null);
            PriroraAssert.Assert(netQueryServiceCallback != null);

            // The lookup shares GlobalTagsCache's own tag list and lock, so tags created after
            // construction are still found when references are resolved.
            globalTagsLookup = globalTagsCache.CreateLookup();

            // Each handler takes the database lock only for its own lookup or change.
            netQueryServiceCallback.DomainRegistered += HandleDomainRegistered;
            netQueryServiceCallback.DomainToBeDeregistered += HandleDomainToBeDeregistered;
            netQueryServiceCallback.DomainNameChanged += HandleDomainNameChanged;
            netQueryServiceCallback.DomainNetworkStatusChanged += HandleDomainNetworkStatusChanged;
            netQueryServiceCallback.DomainLayersChanged += HandleDomainLayersChanged;
            netQueryServiceCallback.DomainTagsChanged += HandleDomainTagsChanged;
            netQueryServiceCallback.DomainAliasingConfigurationChanged += HandleDomainAliasingConfigurationChanged;
        }

        public Domain GetDomain(Address address)
        {
            PriroraAssert.Assert(address != Address.FullyMasked);
            // A miss is fetched from the service while the lock is held, so concurrent callers
            // wait for the remote call; null comes back when the domain can't be loaded.
            lock (domainDatabase)
                return GetOrLoadDomain(address);
        }

        public Dictionary<Address, Domain> GetDomains(IEnumerable<Address> addresses)
        {
            PriroraAssert.Assert(addresses != null);
            PriroraAssert.Assert(PriroraAssert.ForAll(addresses, address => address != Address.FullyMasked));

            // Distinct is needed because ToDictionary throws on duplicate keys; for example {A, A,
            // B} becomes {A, B} and gives two entries, with a null value for any address that
            // could not be loaded.
            var addrs = addresses.Distinct().ToArray();

            lock (domainDatabase)
                return addrs.ToDictionary(address => address, GetOrLoadDomain);
        }

        protected override void InvalidateCachedData()
        {
            try
            {
                lock (domainDatabase)
                {
                    // Only Host subdomains are removed; copying them to an array first keeps the
                    // removals from changing the sequence being enumerated.
                    foreach (var host in domainDatabase.SubDomains.OfType<Host>().ToArray())
                    {
                        domainDatabase.Remove(host.Address);
                    }
                }
            }
            finally
            {
                // In finally so the base invalidation runs even if a removal throws.
                base.InvalidateCachedData();
            }
        }

        private Domain GetOrLoadDomain(Address address)
        {
            PriroraAssert.Assert(address != Address.FullyMasked);

            // Both callers hold the domainDatabase lock around this call.
            return domainDatabase.Get(address) ?? LoadDomain(address);
        }

        private Domain LoadDomain(Address address)
        {
            PriroraAssert.Assert(address != Address.FullyMasked);

            var unknownAncestor = domainDatabase.GetClosestUnknownAncestor(address);
            // A fully masked ancestor is treated as nothing to fetch.
            if (unknownAncestor.IsFullyMasked)
                return null;

            if (!FetchDomain(unknownAncestor))
                return null;

            // Read back after the fetch: the address is found only if the fetched ancestor's data
            // includes it, otherwise null.
            return domainDatabase.Get(address);
        }

        private bool FetchDomain(Address address)
        {
            PriroraAssert.Assert(address != Address.FullyMasked);

            var domain = ServiceAccessor.AccessService(queryService => queryService.GetDomain(address));
            // No domain from the service leaves the database unchanged; otherwise the result is
            // that of DomainDatabase.Add.
            if (domain == null)
                return false;

            // Resolving first means the domain enters the database with its global tag references
            // already resolved.
            ResolveGlobalTags(domain);
            return domainDatabase.Add(domain);
        }

        private void ResolveGlobalTags(Domain domain)
        {
            PriroraAssert.Assert(domain != null);
            globalTagsLookup.ResolveReferences(domain.ExtractAllGlobalTagReferences());
        }

        private void HandleDomainRegistered(object sender, RegistrationEventArgs<Address> e)
        {
            Address id = e.Item;
            // Fully masked ids and host ids are ignored.
            if (id == Address.FullyMasked)
                return;
            if (id.IsHostID)
                return;

            lock (domainDatabase)
            {
                Address ancestor = domainDatabase.GetClosestUnknownAncestor(id);
                // Fetches when an ancestor is missing (at host level or below); a domain under a
                // host not yet loaded brings that whole host.
                if (ancestor.QualifiedTo >= Qualification.None)
                    FetchDomain(ancestor);
            }
        }

        private void HandleDomainToBeDeregistered(object sender, RegistrationEventArgs<Address> e)
        {
            // Dropping the cached domain means a later lookup goes through LoadDomain again.
            lock (domainDatabase)
                domainDatabase.Remove(e.Item);
        }

        private void HandleDomainNameChanged(object sender, NameChangedEventArgs<Address> e)
        {
            Domain domain;
            // Only the lookup is locked; the name is set on the domain object after the lock is
            // released, and ids not in the cache are ignored.
            lock (domainDatabase)
                domain = domainDatabase.Get(e.Id);
            if (domain != null)
                domain.Name = e.NewName;
        }

        private void HandleDomainNetworkStatusChanged(object sender, NetworkStatusEventArgs<Address> e)
        {
            Domain domain;
            lock (domainDatabase)
                domain = domainDatabase.Get(e.Id);
            if (domain != null)
                domain.NetStatus = e.NewStatus;
        }

        private void HandleDomainLayersChanged(object sender, LayersEventArgs<Address> e)
        {
            Domain domain;
            lock (domainDatabase)
                domain = domainDatabase.Get(e.Id);
            if (domain != null)
                domain.Layers = e.Layers;
        }

        private void HandleDomainTagsChanged(object sender, TagsEventArgs<Address> e)
        {
            Domain domain;
            lock (domainDatabase)
                domain = domainDatabase.Get(e.Id);
            // ReplaceTags resolves any global tag references among the new tags before setting
            // them on the domain.
            if (domain != null)
                globalTagsLookup.ReplaceTags(domain, e.Tags);
        }

        private void HandleDomainAliasingConfigurationChanged(object sender, AliasingConfigurationEventArgs e)
        {
            AliasingConfiguration configuration = e.AliasingConfiguration;
            Domain domain;
            lock (domainDatabase)
                domain = domainDatabase.Get(configuration.Subject);
            if (domain != null)
                domain.UpdateAliasingConfiguration(configuration);
        }

        /// <summary>
        /// Created from GlobalTagsCache in the constructor; used both when fetching domains and
        /// when their tags change.
        /// </summary>
        private readonly ILooksUpGlobalTags globalTagsLookup;
        /// <summary>
        /// Owned by this cache; the same object is the lock for every access to it.
        /// </summary>
        private readonly DomainDatabase domainDatabase = new DomainDatabase();
    }
}
