/*
 * Answers remote queries for readable domain names. One operation turns each given address into
 * its display name and skips addresses that yield none. The other starts from the domain at an
 * address and gathers domains in one of two ways. For a sub-host, or a domain nested in one of two
 * fixed local-host addresses, it gathers that domain's components. Otherwise it gathers the
 * matching domains beside it under the nearest componentwise ancestor. BuildDisplayNames then
 * keeps the connected domains that carry all requested layers and prefixes each component name
 * with a slot or IO index; each call sets a thread debug name, clears it in finally, and traces
 * exceptions instead of rethrowing.
 */
namespace PRIRORA.RoutingEngine.ClientServices.Querying
{
	using System;
	using System.ComponentModel.Composition;
	using System.Collections.Generic;
	using System.Linq;
    using System.Text;

	using IONet;
	using IONet.Domains;
	using NetworkTypes.RoutingAssignerArgs;
	using NetworkTypes;
    using NetworkUtils.Platform;
    using RemotingFramework;
	using PRIRORA.Routing.Remote.Querying;
    using RoutingEngine;

	using Severity;

	using UtilsLib;
    using ConsoleIO;

    [System.ServiceModel.ServiceBehavior(InstanceContextMode = System.ServiceModel.InstanceContextMode.Single)]
	public sealed class DomainDisplayNameQueryService : KeepAliveService, IDomainDisplayNameQueryService
	{
        #region Private methods & properties
        /// <summary>
        /// Receives the errors caught by the two interface methods.
        /// </summary>
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DomainDisplayNameQueryService");

        /// <summary>
        /// These local-host addresses differ only in their second argument and are built once, from
        /// the local host provider's domain, when the class is first used. GetComponentDisplayNames
        /// chooses slot prefixes instead of IO prefixes only when its root equals
        /// slotNamingAddress.
        /// </summary>
        private static readonly Address slotNamingAddress = new Address(new HostID(((Domain)UtilsLib.Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost).Address.Host), (ushort)12);
		/// <summary>
		/// A domain nested in this address or the next one is handled like a sub-host by
		/// GetDomainDisplayNamesAtLevelOfAddress.
		/// </summary>
		private static readonly Address subHostAddress18 = new Address(new HostID(((Domain)UtilsLib.Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost).Address.Host), (ushort)18);
        private static readonly Address subHostAddress36 = new Address(new HostID(((Domain)UtilsLib.Singleton<LocalHostProviderManager>.Instance.LocalHostProvider.LocalHost).Address.Host), (ushort)36);

		/// <summary>
		/// Evaluated on each use, so every lookup goes through the current NetManager instance.
		/// </summary>
		private static DomainsManager DomainManager => NetManager.Instance.Domains;

		#endregion

		/// <summary>
		/// GetDisplayNames is a lazy iterator, so its body runs only when the caller enumerates,
		/// after the finally below has cleared the debug name. Exceptions raised during that
		/// enumeration don't reach this catch.
		/// </summary>
		IEnumerable<string> IDomainDisplayNameQueryService.GetDomainDisplayNames(IEnumerable<Address> addresses)
		{
			try
			{
                ThreadManager.AddAndSetDebugName("DomainDisplayNameQueryService.GetDomainDisplayNames");
                return GetDisplayNames(addresses);
			}
			catch (Exception ex)
			{
				trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("GetDomainDisplayNames: Encountered exception: {0}", ex));
			}
			finally
			{
                ThreadManager.ClearDebugName();
			}

            // Reached only after an exception; the caller gets an empty sequence, not null.
            return Array.Empty<string>();
		}

        IEnumerable<string> IDomainDisplayNameQueryService.GetDomainDisplayNamesAtLevelOfAddress(Address address, IoStyle ioStyle, Layers layers)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("DomainDisplayNameQueryService.GetDomainDisplayNamesAtLevelOfAddress");
                Domain domain = DomainManager.GetDomain(address);

                // An address with no domain yields null rather than an empty list.
                if (domain == null)
                    return null;

                // Sub-hosts, and anything nested in the two fixed addresses, list their own
                // components of the requested IO style.
                if (domain.Address.IsSubHost || subHostAddress18.Nests(domain.Address) || subHostAddress36.Nests(domain.Address))
                    return GetComponentDisplayNames(domain, ioStyle, layers);

                // Otherwise the search climbs from this domain's parent to the first ancestor
                // whose subdomains are arranged componentwise, and those subdomains are the
                // siblings. Null means a domain without subdomains was met first.
                IEnumerable<Domain> siblings = FindComponentwiseSubDomains(DomainManager.GetDomain(domain.Address.CreateNester()));
                if (siblings == null) return null;

                List<Domain> domains = new List<Domain>();
                foreach (var sibling in siblings)
                {
                    // Superimposing this domain's address on each sibling finds the matching
                    // domain inside that sibling. That domain's direct subdomains, or the domain
                    // itself if it has none, are collected.
                    Address superimposed = sibling.Address.SuperimposeOn(domain.Address);
                    foreach (var subDomain in GetSubDomainsOrSelf(DomainManager.GetDomain(superimposed)))
                        domains.Add(subDomain);
                }
                // This path always uses slot prefixes and doesn't use ioStyle.
                return BuildDisplayNames(domains, typeof(Slot), layers);
            }
            catch (Exception ex)
            {
                DomainDisplayNameQueryService.trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, string.Format("GetDomainDisplayNamesAtLevelOfAddress: Encountered exception: {0}", ex));
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }

            // Reached only after an exception, which was traced above.
            return null;
        }
        /// <summary>
        /// Keeps a domain only if it is connected and its Layers hold every requested flag. For
        /// example, requested 0b011 with domain 0b111 passes, but domain 0b001 fails. Domains whose
        /// physical name can't be built are skipped.
        /// </summary>
        private static IEnumerable<string> BuildDisplayNames(IEnumerable<Domain> domains, Type nameKind, Layers layers)
        {
            List<string> names = new List<string>();
            foreach (var domain in domains)
                if ((domain.Layers & layers) == layers && domain.IsConnected)
                {
                    DomainName domainName = DomainDisplayNameGenerator.BuildPhysicalDomainName(domain.Address, false)?.DomainName;
                    if (domainName != null)
                    {
                        string prefix = string.Empty;
                        // The prefix is the IO index for Io and the slot for Slot, and stays empty
                        // for any other type.
                        if (nameKind == typeof(Io))
                            prefix = domainName.IOIndex;
                        else if (nameKind == typeof(Slot))
                            prefix = domainName.Slot;

                        string component = domainName.Component;

                        StringBuilder builder = new StringBuilder(prefix);
                        // The component follows one space only when it is non-empty. Slot "3" with
                        // component "A" gives "3 A"; with an empty component the result is just
                        // "3".
                        if (!component.Equals(string.Empty))
                            builder = builder.Append(" ").Append(component);

                        names.Add(builder.ToString());
                    }
                }
            return names;
        }
        #region Service descriptor
        /// <summary>
        /// Exported through MEF under IDescribesService; the generic arguments name the service
        /// class and its contract.
        /// </summary>
        [Export(typeof(IDescribesService))]
		private class Descriptor : ServiceDescriptor<DomainDisplayNameQueryService, IDomainDisplayNameQueryService>
		{
			
		}
		#endregion

		#region Display names
		/// <exclude />
		private static IEnumerable<string> GetDisplayNames(IEnumerable<Address> addresses)
		{
			// Here the name is built with the flag true, unlike BuildDisplayNames. Addresses with
			// no buildable name are skipped, so the result can be shorter than the input.
			PriroraAssert.Assert(addresses != null);
			foreach (Address address in addresses)
			{
				string displayName = DomainDisplayNameGenerator.BuildPhysicalDomainName(address, true)?.DisplayDomainName();
				if (displayName == null)
					continue;
				yield return displayName;
			}
		}
		#endregion
        #region Domain traversal
        /// <summary>
        /// A breadth-first walk from root collects every component-level domain whose IO style
        /// matches. The walk still descends into the subdomains of components.
        /// </summary>
        private static IEnumerable<string> GetComponentDisplayNames(Domain root, IoStyle ioStyle, Layers layers)
        {
            List<Domain> components = new List<Domain>();
            Queue<Domain> pending = new Queue<Domain>();
            pending.Enqueue(root);
            while (pending.Count > 0)
            {
                Domain current = pending.Dequeue();
                if (current.Address.IsComponent)
                {
                    if (current.Address.IOStyle == ioStyle)
                        components.Add(current);
                }
                IHasSubDomains withSubDomains = current as IHasSubDomains;
                if (withSubDomains != null)
                    foreach (Domain subDomain in withSubDomains.SubDomains)
                    {
                        pending.Enqueue(subDomain);
                    }
            }

            if (slotNamingAddress.Equals(root.Address))
                return BuildDisplayNames(components, typeof(Slot), layers);
            else
                return BuildDisplayNames(components, typeof(Io), layers);
        }
        /// <summary>
        /// The climb starts at start itself, and each step moves to the domain at the nester
        /// address. It stops at the first componentwise domain and returns that domain's
        /// subdomains. It returns null at the first domain with no subdomains, which also covers a
        /// failed lookup.
        /// </summary>
        private static IEnumerable<Domain> FindComponentwiseSubDomains(Domain start)
        {
            Domain current = start;
            IEnumerable<Domain> subDomains = null;
            while (true)
            {
                IHasSubDomains withSubDomains = current as IHasSubDomains;
                if (withSubDomains == null) break;
                if (withSubDomains.ArrangementOfSubDomains.Equals(Arrangement.Componentwise))
                {
                    subDomains = withSubDomains.SubDomains;
                    break;
                }
                else
                {
                    current = DomainManager.GetDomain(current.Address.CreateNester());
                }
            }
            return subDomains;
        }

        /// <summary>
        /// A domain without subdomains is yielded as the single element; otherwise only its direct
        /// subdomains are yielded, not deeper ones.
        /// </summary>
        private static IEnumerable<Domain> GetSubDomainsOrSelf(Domain domain)
        {
            IHasSubDomains withSubDomains = domain as IHasSubDomains;
            if (withSubDomains == null)
            {
                yield return domain;
                yield break;
            }
            foreach (Domain subDomain in withSubDomains.SubDomains)
                yield return subDomain;
        }
        #endregion
    }
}
