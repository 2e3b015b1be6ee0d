using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet
{
    public static class AddressExtensions
    {
        /// <summary>
        /// True when the host domain of the address is published and online; an unknown host
        /// counts as offline. (Written for the build: 050's routes reinitialiser leaves routes alone
        /// when a resource goes with its host.)
        /// </summary>
        public static bool IsHostOnline(this Address address)
        {
            Domain host = NetManager.Instance.Domains.GetDomain(new Address(address.HostID));
            return host != null && host.NetStatus == NetworkStatus.Online;
        }

        /// <summary>
        /// The signals that the domain published at the address carries; None where no domain, or
        /// one that carries none, is. (143's manual routing service files its most recent
        /// addresses by it.)
        /// </summary>
        public static Signals SignalOfAddress(this Address address)
        {
            return (NetManager.Instance.Domains.GetDomain(address) as ICarriesSignals)?.CarriedSignals ?? Signals.None;
        }
    }
}
