/*
 * Removes routing-query candidates that would pair an SDP device with a Dante device that cannot
 * carry RTP. For source-style queries, a candidate is filtered when any queried domain is SDP and
 * the candidate is RTP-unavailable. Destination-style queries apply the same test with the two
 * roles swapped. Both helpers look up hosts through the NetManager singleton, so the result
 * depends on its current domain, redirection and host state.
 */
using System.Linq;

[assembly: System.Reflection.AssemblyVersion("3.2.8.50849")]
namespace DraneNo.IODevice.Routing
{
    class SdpRtpQueryFilter : PRIRORA.IONet.Querying.IProvidesQueryFilter
    {
        public bool ShouldFilterDomain(PRIRORA.IONet.Querying.QueryFilters queryFilters, PRIRORA.IONet.Domains.Domain domain)
        {
            // Source side: the queried set must hold at least one SDP domain before the
            // candidate's RTP state matters.
            if (queryFilters.QuerySubjects.IOStyle == PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Source)
                return queryFilters.QuerySubjects.Domains.Any(IsSdpDomain) && IsRtpUnavailableDomain(domain);

            if (queryFilters.QuerySubjects.IOStyle == PRIRORA.NetworkTypes.RoutingAssignerArgs.IoStyle.Destination)
                return queryFilters.QuerySubjects.Domains.Any(IsRtpUnavailableDomain) && IsSdpDomain(domain);

            // Any IoStyle other than Source or Destination never filters.
            return false;
        }

        private static bool IsSdpDomain(PRIRORA.IONet.Domains.Domain domain)
        {
            var getOriginalDomain = domain;

            // An aliased domain is first swapped for the domain it aliases, so the redirection
            // lookups below use that domain's address.
            if (domain.Aliasing != PRIRORA.IONet.Domains.Domain.NoAlias)
                getOriginalDomain = PRIRORA.IONet.NetManager.Instance.Domains.GetDomain(domain.Aliasing);

            var originalDomain = PRIRORA.IONet.NetManager.Instance.Domains.Redirector.GetOriginalDomain(getOriginalDomain.Address);
            var originalHost = PRIRORA.IONet.NetManager.Instance.Hosts.GetHostById(originalDomain.Address.HostID);

            // A null host counts as not SDP, and the check moves on to the redirected side.
            if (originalHost != null && originalHost.Classification.Equals(PRIRORA.DraneNo.IODevice.SdpDevice.Classification))
                return true;

            var redirectedDomain = PRIRORA.IONet.NetManager.Instance.Domains.Redirector.GetRedirectedDomain(getOriginalDomain.Address);
            var redirectedHost = PRIRORA.IONet.NetManager.Instance.Hosts.GetHostById(redirectedDomain.Address.HostID);

            // It is enough for either the original or the redirected host to be SDP-classified.
            if (redirectedHost != null && redirectedHost.Classification.Equals(PRIRORA.DraneNo.IODevice.SdpDevice.Classification))
                return true;

            return false;
        }

        private static bool IsRtpUnavailableDomain(PRIRORA.IONet.Domains.Domain domain)
        {
            var host = PRIRORA.IONet.NetManager.Instance.Hosts.GetHostById(domain.Address.HostID);

            // An unknown host is not treated as RTP-unavailable, so it never causes filtering.
            if (host == null)
                return false;

            // This takes the first hosted device whose NetHost matches. If that device is not a
            // DanteDeviceDriver, the cast gives null and the method returns false.
            var rtpDanteDevice = ((PRIRORA.IODevice.DevicesHost) PRIRORA.DraneNo.IODevice.DanteDevicesHost.Instance)
                    .HostedDevices.FirstOrDefault(device => device.NetHost != null && device.NetHost.Equals(host)) as PRIRORA.DraneNo.IODevice.DanteDeviceDriver;

            var routingDevice = rtpDanteDevice?.DanteRoutingDeviceHost.RoutingDevice;
            if (routingDevice == null)
                return false;

            // Either failure is enough. For example, SupportsRtp true with RtpIsEnabled false
            // gives true.
            return !routingDevice.SupportsRtp || !routingDevice.RtpIsEnabled;
        }
    }

    internal class AssemblyInfoAttribute : System.Attribute
    {
        public AssemblyInfoAttribute(string str) { }
    }
}
