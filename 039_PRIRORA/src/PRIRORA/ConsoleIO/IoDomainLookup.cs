using PRIRORA.IONet.Domains;

namespace PRIRORA.ConsoleIO
{
    using PRIRORA.IONet;
    using PRIRORA.IONet.Parameters;
    using PRIRORA.NetworkTypes;
    using PRIRORA.UtilsLib;

    public static class IoDomainLookup
    {
        /// <summary>
        /// The regular number is nested under the subhost address with local IO style. The
        /// asked-for ioStyle filters only the subdomain lookup.
        /// </summary>
        public static Domain[] GetIODomains(AssignerRegularity regularity, int regular, RoutingAssignerArgs.IoStyle ioStyle)
        {
            SubHost subHost = SubHostLookup.Instance.GetSubHost(regularity.ToSubHostId());
            PriroraAssert.Assert(subHost != null, "subHost != null");

            Address subHostAddress = ((Domain)subHost).Address.CreateNested((ushort)regular, RoutingAssignerArgs.IoStyle.ByLocal);
            return CoreComponentsImporter.DomainsManager.GetSubDomains(subHostAddress, ioStyle, Signals.NotConnectingToLocalHost);
        }
    }
}
