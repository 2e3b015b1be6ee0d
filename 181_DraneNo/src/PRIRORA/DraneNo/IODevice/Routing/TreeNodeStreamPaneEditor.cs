/*
 * Decides whether a candidate domain should be filtered out of a routing query. For input queries,
 * the domain is filtered when some subject domain is linked to an SDP device and the candidate is
 * a Dante device without usable RTP. Output queries apply the same test with the roles reversed.
 * Any other IO style filters nothing.
 */
using System.Linq;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DraneNo.IODevice.Routing
{
    internal class TreeNodeStreamPaneEditor : IProvidesQueryFilter
    {
        public bool ShouldFilterDomain(QueryFilters queryFilters, Domain domain)
        {

            return queryFilters.QuerySubjects.IOStyle == RoutingAssignerArgs.IoStyle.Input
                ? queryFilters.QuerySubjects.Domains.Any(IsLinkedToSdpDevice) && IsDanteDeviceWithoutRtp(domain)
                : queryFilters.QuerySubjects.IOStyle == RoutingAssignerArgs.IoStyle.Output
                    && queryFilters.QuerySubjects.Domains.Any(IsDanteDeviceWithoutRtp) && IsLinkedToSdpDevice(domain);
        }

        private static bool IsLinkedToSdpDevice(Domain domain)
        {
            var currentCard = domain;

            // An aliased domain is first replaced by its alias target, and all later lookups use
            // that target's address.
            if (domain.Aliasing != AliasingConfiguration.NoAlias)
            {
                currentCard = NetManager.Instance.Domains.GetDomain(domain.Aliasing);
            }

            // Both the original and the redirected domain are checked, so an SDP host on either
            // side of a redirection counts as linked.
            var sourceDomain = NetManager.Instance.Domains.Redirector.GetOriginalDomain(currentCard.Address);
            var sourceHost = NetManager.Instance.Hosts.GetHostById(sourceDomain.Address.HostID);

            if (sourceHost != null && sourceHost.Classification.Equals(SdpDevice.Classification))
            {
                return true;
            }

            var destDomain = NetManager.Instance.Domains.Redirector.GetRedirectedDomain(currentCard.Address);
            var destHost = NetManager.Instance.Hosts.GetHostById(destDomain.Address.HostID);

            return destHost != null && destHost.Classification.Equals(SdpDevice.Classification);
        }

        private static bool IsDanteDeviceWithoutRtp(Domain domain)
        {
            // HostMatcher keeps the host so that IsOnHost can be passed as a predicate to
            // FirstOrDefault.
            var matcher = new HostMatcher {host = NetManager.Instance.Hosts.GetHostById(domain.Address.HostID)};

            if (matcher.host == null)
            {
                return false;
            }

            // If the first driver on the host is not a DanteDeviceDriver, the result is null and
            // the method returns false.
            var danteDeviceDriver = DanteDevicesHost.Instance.HostedDevices.FirstOrDefault(matcher.IsOnHost) as DanteDeviceDriver;

            var routingDevice = danteDeviceDriver?.DanteRoutingDeviceHost.RoutingDevice;

            if (routingDevice == null)
            {
                return false;
            }

            // A device counts when it either lacks RTP support or has RTP disabled.
            return !routingDevice.SupportsRtp || !routingDevice.RtpIsEnabled;
        }

        private sealed class HostMatcher
        {
            public Host host;

            internal bool IsOnHost(DeviceDriverBase deviceDriver)
            {
                return deviceDriver.NetHost.Equals(host);
            }
        }
    }
}
