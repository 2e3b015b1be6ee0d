/*
 * Takes the adapter names to watch for each network and reports an IP-enabled flag for each
 * network, with an event carrying the new flags.
 */
using System;

namespace PRIRORA.DanteDotNet.Network
{
    public interface IMonitorsNetworkAdapters
    {
        void SetNetworkAdaptersToMonitor(PerNetworkResources<string> networkAdapterNames);

        PerNetworkResources<bool> NetworkAdaptersIpEnabled { get; }

        event EventHandler<PerNetworkResources<bool>> NetworkAdaptersIpEnabledChanged;
    }
}
