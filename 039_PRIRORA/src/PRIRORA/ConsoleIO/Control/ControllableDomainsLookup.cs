/*
 * Yields the domains that control an IONet address. The first is the domain registered at the
 * address itself. If the address is not a host ID, the domain at its host follows. Lookups run
 * lazily, each time the result is enumerated.
 */
using System.Collections.Generic;
using System.Diagnostics;

namespace PRIRORA.ConsoleIO.Control
{
    public static class ControllableDomainsLookup
    {
        private static readonly Severity.SeverityTraceSource Trace = new Severity.SeverityTraceSource ("ConsoleRouting.ParameterControl.ControllableDomainsLookup");

        /// <summary>
        /// Yields nothing when no domain is at the address, and the host is then not looked up
        /// either.
        /// </summary>
        public static IEnumerable<IONet.Domains.Domain> GetControllableDomains (IONet.Address address)
        {
            var domain = IONet.CoreComponents.CoreComponentsImporter.DomainsManager.GetDomain (address);

            if (domain == null)
            {
                Trace.TraceEvent (TraceEventType.Warning, 0, "No domain is registered at {0}.", address);
                yield break;
            }

            yield return domain;

            if (!address.IsHostID)
            {
                var hostDomain = IONet.CoreComponents.CoreComponentsImporter.DomainsManager.GetDomain (new IONet.Address (address.HostID));

                if (hostDomain != null)
                    yield return hostDomain;
            }
        }
    }
}
