using System;
using System.Linq;
using System.ServiceModel;
using System.ComponentModel.Composition;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.RemotingFramework;
using PRIRORA.IONet;
using PRIRORA.IONet.Remote.Domains;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.IONet.Domains;
using PRIRORA.UtilsLib;

namespace IONet.NetworkClientServices
{
    /// <summary>
    /// Implements <see cref="IDomainsManagementService"/>.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession)]
    internal sealed class DomainsManagementService : KeepAliveService, IDomainsManagementService
    {
        /// <summary>
        /// The current version of the service.
        /// </summary>
        public const Int32 ServiceVersion = 1;

        /// <summary>
        /// Two-way channel (tracing and service version).
        /// </summary>
        [Export(typeof(IDescribesService))]
        private class Descriptor : ServiceDescriptor<DomainsManagementService, IDomainsManagementService> {}

        /// <summary>
        /// Constructor.
        /// </summary>
        public DomainsManagementService() : base() { }

        /// <summary>
        /// The trace-source for this class.
        /// </summary>
        private static readonly SeverityTraceSource Tracer = new SeverityTraceSource("DomainsManagementService", SourceLevels.Information);

        /// <summary>
        /// Quick access to the domains manager.
        /// </summary>
        private static DomainsManager Domains
        {
            get { return NetStateBootstrap.Instance.NetState.Domains; }
        }

        /// <summary>
        /// Quick access to the hosts view.
        /// </summary>
        private static HostsManager Hosts
        {
            get { return NetStateBootstrap.Instance.NetState.Hosts; }
        }

        #region IDomainsManagementService

        /// <summary>
        /// Gets the version of the service.
        /// </summary>
        /// <returns>The service version.</returns>
        Int32 IDomainsManagementService.DomainsManagementServiceVersion()
        {
            // Literal kept in step with ServiceVersion by hand.
            return 1;
        }
        
        /// <summary>
        /// Deletes an offline host.
        /// </summary>
        /// <param name="hostID">The host id of target host.</param>
        /// <returns><b>false</b> on failure (not offline or not recognised); <b>true</b> for success.</returns>
        Boolean IDomainsManagementService.DeleteOfflineHost(HostID hostID)
        {
            // The host id is wrapped as an Address because hosts are found through the domains
            // manager.
            var domain = DomainsManagementService.Domains.GetDomain(new Address(hostID));
            // Only Online blocks deletion, so any other status counts as offline.
            if ((domain == null) || (domain.NetStatus == NetworkStatus.Online))
            {
                return false;
            }
            DomainsManagementService.Tracer.TraceEvent(TraceEventType.Information, 0, "Deleting offline host \"{0}\".", domain.Name);
            // Deregister is true when it withdrew the host (with the domains below it).
            return DomainsManagementService.Domains.Deregister(domain.Address);
        }

        /// <summary>
        /// Deletes any offline hosts.
        /// </summary>
        /// <returns>A list of the addresses of deleted hosts.</returns>
        Address[] IDomainsManagementService.PurgeOfflineHosts()
        {
            // Materialised once so the trace and the deregistration use the same snapshot of
            // hosts.
            var offlineHosts = DomainsManagementService.Hosts.AllHosts.Where(host => host.NetStatus != NetworkStatus.Online).ToArray();
            if (offlineHosts.Length == 0)
            {
                // Returns early so nothing is traced and Deregister is not called with an empty
                // set.
                return new Address[0];
            }
            DomainsManagementService.Tracer.TraceEvent(TraceEventType.Information, 0, "Deleting offline hosts {0}.", EnumerableExtensions.AsString(offlineHosts.Select(host => host.Name), false, true, " "));
            // Returns only what Deregister removed, which may be fewer than the offline hosts
            // traced above.
            var offlineAddresses = offlineHosts.Select(host => host.Address).ToArray();
            return offlineAddresses.Except(DomainsManagementService.Domains.Deregister(offlineAddresses)).ToArray();
        }
        
        /// <summary>
        /// Sets the domain name.
        /// </summary>
        /// <param name="domainAddress">The address of the domain to rename.</param>
        /// <param name="domainName">The domain name.</param>
        /// <returns><b>false</b> on failure; <b>true</b> on success.</returns>
        bool IDomainsManagementService.SetDomainName(Address domainAddress, String domainName)
        {
            var domain = DomainsManagementService.Domains.GetDomain(domainAddress);
            if (domain == null)
            {
                return false;
            }
            // The old name is captured before the assignment so the trace shows both the old and
            // new names.
            var currentName = DomainsManagementService.Domains.Lookup(domain.Address);
            DomainsManagementService.Tracer.TraceEvent(TraceEventType.Information, 0, "Setting domain {0} name to \"{1}\".", currentName, domainName);
            domain.Name = domainName;
            // Reading Name back lets the domain reject or change the value; any difference is
            // reported as failure.
            return domain.Name == domainName;
        }

        #endregion
    }
}
