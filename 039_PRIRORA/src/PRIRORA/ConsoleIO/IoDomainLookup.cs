/*
 * Finds a sub-host's IO domains: the regularity maps to a sub-host, the regular number nests an
 * address beneath it, and the domains under that address are filtered by IO style.
 */
using PRIRORA.IONet.Domains;

namespace PRIRORA.ConsoleIO
{
    using PRIRORA.IONet;
    using PRIRORA.IONet.CoreComponents;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public static class IoDomainLookup
    {
        public static Domain[] GetIODomains(AssignerRegularity regularity, int regular, NetworkTypes.RoutingAssignerArgs.IoStyle ioStyle)
        {
            SubHost subHost = SubHostLookup.Instance.GetSubHost(regularity.ToSubHostId());
            PriroraAssert.Assert(subHost != null, "subHost != null");

            // The nested address is always built with IoStyle.System; the caller's ioStyle only
            // filters the sub-domains.
            Address subHostAddress = ((Domain)subHost).Address.CreateNested((ushort)regular, NetworkTypes.RoutingAssignerArgs.IoStyle.System);
            return CoreComponentsImporter.DomainsManager.GetSubDomains(subHostAddress, ioStyle, Signals.NotConnectingToLocalHost);
        }
    }
}
