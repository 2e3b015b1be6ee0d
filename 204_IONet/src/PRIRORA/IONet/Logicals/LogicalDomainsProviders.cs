using PRIRORA.IONet.Domains;

namespace PRIRORA.IONet.Logicals
{
    /// <summary>
    /// Where the domains of the logical devices come from (039 reads the host of the logical
    /// devices that belong to no host of their own).
    /// </summary>
    public sealed class LogicalDomainsProviders
    {
        public static LogicalDomainsProviders Instance { get; } = new LogicalDomainsProviders();

        private LogicalDomainsProviders()
        {
        }

        /// <summary>Gives the host of the logical devices.</summary>
        public LogicalsHostProvider HostProvider { get; } = new LogicalsHostProvider();
    }

    /// <summary>Gives the host of the logical devices of this machine's network.</summary>
    public sealed class LogicalsHostProvider
    {
        internal LogicalsHostProvider()
        {
        }

        public Host LogicalsHost => LogicalDevicesRegistry.Instance.LogicalsHost;
    }
}
