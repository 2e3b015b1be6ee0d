using System;
using System.Linq;
using System.Net.NetworkInformation;
namespace PRIRORA.DanteDotNet.Network
{
    /// <summary>
    /// A network adapter monitor that reports every network as IP enabled,
    /// regardless of which network adapters are set to be monitored.
    /// </summary>
    public class AllIpEnabledNetworkAdapterMonitor : IMonitorsNetworkAdapters
    {
        private PerNetworkResources<string> _adapterNames;

        public void SetNetworkAdaptersToMonitor(PerNetworkResources<string> networkAdapterNames)
        {
            // Raises the event only when the set changes: null to non-null, non-null to null, or
            // unequal by Equals. Passing the same set again raises nothing.
            if (networkAdapterNames == null ? _adapterNames != null : (_adapterNames == null || !networkAdapterNames.Equals(_adapterNames)))
            {
                _adapterNames = networkAdapterNames;
                // The payload is always the shared all-true set, whatever adapters were chosen.
                NetworkAdaptersIpEnabledChanged?.Invoke(this, _enabledAdapters);
            }
        }

        /// <summary>
        /// One true entry per network id, built once and shared by every instance.
        /// </summary>
        private static readonly PerNetworkResources<bool> _enabledAdapters = PerNetworkResources<bool>.BuildFrom(PerNetworkResources<bool>.NetworkIds.Select(networkId => true));

        public PerNetworkResources<bool> NetworkAdaptersIpEnabled { get { return _enabledAdapters; } }

        public event EventHandler<PerNetworkResources<bool>> NetworkAdaptersIpEnabledChanged;
    }
}
