namespace PRIRORA.NetworkUtils.Platform
{
    /// <summary>
    /// IPv4 settings of one adapter as the operating system reports them. Addresses are strings;
    /// several DNS servers or gateways are separated by spaces.
    /// </summary>
    public class IpSettings
    {
        public IpSettings(string ipAddr)
        {
            IpAddr = ipAddr;
        }

        public IpSettings(IpSettings other)
        {
            IpAddr = other.IpAddr;
            NetMask = other.NetMask;
            DnsAddrs = other.DnsAddrs;
            Gateway = other.Gateway;
            DhcpMode = other.DhcpMode;
            IpEnabled = other.IpEnabled;
            HasAutomaticPrivateIpAddr = other.HasAutomaticPrivateIpAddr;
            UnvalidatedIpAddress = other.UnvalidatedIpAddress;
            HasMultipleIpAddresses = other.HasMultipleIpAddresses;
            HasIpAddressConflict = other.HasIpAddressConflict;
        }

        public string IpAddr { get; set; }
        public string NetMask { get; set; }
        public string DnsAddrs { get; set; }
        public string Gateway { get; set; }
        public bool DhcpMode { get; set; }
        public bool IpEnabled { get; set; }
        public bool HasAutomaticPrivateIpAddr { get; set; }
        /// <summary>All IPv4 addresses of the adapter, space separated, whatever their state.</summary>
        public string UnvalidatedIpAddress { get; set; }
        public bool HasMultipleIpAddresses { get; set; }
        public bool HasIpAddressConflict { get; set; }

        public bool StaticMode()
        {
            return !DhcpMode;
        }

        public override bool Equals(object obj)
        {
            var other = obj as IpSettings;
            return other != null &&
                IpAddr == other.IpAddr && NetMask == other.NetMask && DnsAddrs == other.DnsAddrs &&
                Gateway == other.Gateway && DhcpMode == other.DhcpMode && IpEnabled == other.IpEnabled &&
                HasAutomaticPrivateIpAddr == other.HasAutomaticPrivateIpAddr &&
                UnvalidatedIpAddress == other.UnvalidatedIpAddress &&
                HasMultipleIpAddresses == other.HasMultipleIpAddresses &&
                HasIpAddressConflict == other.HasIpAddressConflict;
        }

        public override int GetHashCode()
        {
            return (IpAddr ?? string.Empty).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} IP={1} mask={2} gateway={3} DNS={4} enabled={5}",
                DhcpMode ? "DHCP" : "Static", IpAddr, NetMask, Gateway, DnsAddrs, IpEnabled);
        }
    }
}
