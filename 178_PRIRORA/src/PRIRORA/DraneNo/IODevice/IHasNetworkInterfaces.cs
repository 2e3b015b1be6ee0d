/*
 * Exposes one DeviceConnection per network through PerNetworkResources, with an event signalling
 * that these connections changed.
 */
using System;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Network;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IHasNetworkInterfaces
    {
        PerNetworkResources<DeviceConnection> NetworkConnections { get; }
        event EventHandler NetworkConnectionsChanged;
    }
}
