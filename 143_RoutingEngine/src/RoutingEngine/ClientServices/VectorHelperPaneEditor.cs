/*
 * Extension helpers on Router that build the domain lists a routing query returns and normalise
 * addresses before they reach client services, reading all of their state from
 * NetManager.Instance. ConnectDevice picks the result shape by grouping mode. By domain group, it
 * returns a flat array of domains from the named groups, narrowed by addressing scope and ordered
 * local domain first, then by name. By parent-child, it lazily yields the root domain followed by
 * one DomainGroup per top-level tag. ConnectNetwork and ExitOptions map components and IOs to the
 * addresses clients are meant to see.
 */
using System;
using System.Collections.Generic;

using PRIRORA.IONet;
using PRIRORA.IONet.Comparers;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Querying;
using PRIRORA.IONet.Tagging;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Collections;

namespace RoutingEngine.ClientServices
{
    internal static class VectorHelperPaneEditor
    {
        /// <summary>
        ///     Gets the address of the topmost domain at which a list can be found.
        /// </summary>
        public static Address ListDomain()
        {
            // The local node id serves as the list domain address, and OpenSolution uses it to
            // move the matching domain to the front.
            return new Address(NetManager.Instance.LocalId);
        }

        /// <summary>
        ///     Gets the topmost domain (the ListDomain) in this routing hierarchy.
        /// </summary>
        /// <param name="router"></param>
        /// <returns></returns>
        public static Domain SplitFunction(this Router router)
        {
            // The router is only asserted; the domain comes from the NetManager registry, so every
            // router yields the same one.
            PriroraAssert.Assert(router != null);

            return NetManager.Instance.Domains.GetDomain(ListDomain());
        }

        public static IEnumerable<Object> ConnectDevice(this Router router,
                                                        GroupingMode groupingMode,
                                                        QueryFilters filters)
        {
            PriroraAssert.Assert(router != null);

            switch (groupingMode)
            {
                case GroupingMode.ByDomainGroup:
                    // ExtractDrive builds the whole array before returning, whereas
                    // DeployDeployment is an iterator and does no work until the caller enumerates
                    // it.
                    return ExtractDrive(router, filters);

                case GroupingMode.ByParentChild:
                    return DeployDeployment(router, filters);

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private static Domain[] ExtractDrive(this Router router,
                                                                     QueryFilters filters)
        {
            Dictionary<String, Dictionary<Index, Domain>> originalGroups =
                NetManager.Instance.Domains.AllGroups;
            Dictionary<String, Dictionary<Index, Domain>> groups =
                new Dictionary<String, Dictionary<Index, Domain>>();
            HashSet<String> groupFilters = filters.GroupNames;
            // A null or empty name filter keeps every group; otherwise only groups whose names are
            // in the filter are kept, and filter names with no matching group are ignored.
            if (groupFilters != null
                && groupFilters.Count > 0)
            {
                foreach (KeyValuePair<String, Dictionary<Index, Domain>> originalGroup in originalGroups)
                {
                    if (groupFilters.Contains(originalGroup.Key))
                    {
                        groups[originalGroup.Key] = originalGroup.Value;
                    }
                }
            }
            else
            {
                groups = originalGroups;
            }

            // A set, so a domain belonging to several groups is listed once; the group count is
            // only a capacity hint.
            var domains = new HashSet<Domain>(groups.Count);
            foreach (KeyValuePair<String, Dictionary<Index, Domain>> group in groups)
            {
                Dictionary<Index, Domain>.ValueCollection subs = group.Value.Values;
                if (subs.Count > 0)
                {
                    domains.AddRange(subs);
                }
            }

            AddressingScope addressingScope = filters.AddressingScope;
            if (addressingScope != null)
            {
                // Out-of-scope domains are gathered first and removed afterwards, since removing
                // from a HashSet while enumerating it would throw.
                var removeDomains = new HashSet<Domain>();
                foreach (Domain domain in domains)
                {
                    if (!addressingScope.AddressIsInScope(domain))
                    {
                        removeDomains.Add(domain);
                    }
                }
                domains.ExceptWith(removeDomains);
            }

            // The array can be sized from domains.Count because OpenSolution yields each domain
            // exactly once.
            Domain[] remainingDomains = new Domain[domains.Count];

            int i = 0;
            foreach (Domain domainToEnum in domains.OpenSolution())
            {
                remainingDomains[i++] = domainToEnum;
            }

            return remainingDomains;
        }

        private static IEnumerable<Object> DeployDeployment(this Router router,
                                                                                 QueryFilters filters)
        {
            PriroraAssert.Assert(router != null);

            // Yielded first, so the root domain always comes before any tag group in the
            // parent-child result.
            var childrenOfRoot = router.SplitFunction();
            
            yield return childrenOfRoot;

            var dictionaryOfSlots = NetManager.Instance.LogicalDevicesRegistry.AllLogicalDeviceDomains;
            var tagFilters = filters.TagFilters;
            List<Slot> slotValues;
            // Without tag filters every slot is kept; with them, a slot stays only if
            // filters.FilterByTags accepts it.
            if (tagFilters!=null && tagFilters.Length>0)
            {
                slotValues = new List<Slot>(dictionaryOfSlots.Length);
                foreach(var slot in dictionaryOfSlots)
                {
                    if (filters.FilterByTags(slot))
                    {
                        slotValues.Add(slot);
                    }
                }
            }
            else
            {
                slotValues = new List<Slot>(dictionaryOfSlots);
            }

            GlobalTag[] tags = NetManager.Instance.GlobalTagsRegistry.AllTags;

            for (int i = 0; i < tags.Length; i++)
            {
                GlobalTag globalTag = tags[i];
                // Tags that are not top level produce no group. A slot carrying two top-level tags
                // appears in both groups, and a top-level tag with no matching slot still yields a
                // group with an empty array.
                if (globalTag.IsTopLevel)
                {
                    var domains = new List<Domain>(slotValues.Count);
                    foreach (var slot in slotValues)
                    {
                        if (slot.HasTag(globalTag.Name))
                        {
                            domains.Add(slot);
                        }
                    }
                    yield return new DomainGroup(globalTag.Name, domains.ToArray());
                }
            }
        }

        /// <summary>
        /// Orders domains for display. The first domain whose address equals ListDomain is yielded
        /// before all the others, and the rest follow sorted by DomainNameComparer. For example,
        /// with B, the local domain and A as input, the local domain comes out first, followed by B
        /// and A in comparer order. Because this is an iterator, the copy and the sort happen only
        /// when it is enumerated.
        /// </summary>
        private static IEnumerable<Domain> OpenSolution(this IEnumerable<Domain> domains)          
        {
            PriroraAssert.Assert(domains != null);

            var comparer = Singleton<DomainNameComparer>.Instance;

            var domainList = new List<Domain>(domains);

            {
                Address localAddress = ListDomain();
                Domain local = null;
                foreach (var domain in domainList)
                {
                    var domAddress = domain.Address;
                    if (domAddress.Equals(localAddress))
                    {
                        local = domain;
                        // Only the first match is moved; if none matches, every domain goes
                        // through the sort.
                        break;
                    }
                }
                if (local != null)
                {
                    domainList.Remove(local);
                    yield return local;
                }
            }

            // Sorting the copy leaves the caller's sequence unchanged.
            domainList.Sort(comparer);
            
            foreach(var domain in domainList)
            {
                yield return domain;
            }
        }

        /// <summary>
        ///     Tries to turn a component into its nesting domain.  Most of the time these will be
        ///     the same thing.  When the nesting address has exactly one sub-domain, that
        ///     domain is returned instead of the component.
        /// </summary>
        /// <param name="router"></param>
        /// <param name="component">Component to convert</param>
        /// 
        /// <returns>
        ///     The domain, the component itself, or null if no component was given.
        /// </returns>
        public static Domain ConnectNetwork(this Router router,
                                                                     Component component)
        {
            PriroraAssert.Assert(router != null);
            if (component == null)
            {
                return null;
            }

            var domains = NetManager.Instance.Domains;

            // When the nesting address has exactly one sub-domain, the domain at the nesting
            // address is returned; with none or several, the component itself is returned.
            Address domainAddress = component.Address.CreateNester();
            if (domains.GetSubDomains(domainAddress, IoStyle.Unknown, Signals.None).Length == 1)
            {
                return domains.GetDomain(domainAddress);
            }
            return component;
        }

        /// <summary>
        ///     Ensures that IOs are not exposed to the client services.  Instead, only
        ///     components should be exposed; client services don't know what to do with 
        ///     IOs.
        /// </summary>
        /// <param name="address"></param>
        /// <returns></returns>
        public static Address ExitOptions(Address address)
        {
            //
            //  Never return selector addresses, turn them into their master domain if
            //  there are not multiple IOs.
            //
            if (address.IsComponent)
            {
                // Components pass through unchanged.
                return address;
            }
            else if (address.IsIO)
            {
                // An IO address is replaced by its sub-domain's address only when there is exactly
                // one; with zero or several, the IO address itself is returned.
                Domain[] ios = NetManager.Instance.Domains.GetSubDomains(address, IoStyle.Unknown, Signals.None);
                if (ios.Length == 1)
                {
                    return ios[0].Address;
                }
                else
                {
                    return address;
                }
            }
            else
            {
                // Addresses that are neither component nor IO map to Address.FullyMasked, the same
                // fallback GetSubjectDomainAddress uses.
                return Address.FullyMasked;
            }
        }
    }
}
