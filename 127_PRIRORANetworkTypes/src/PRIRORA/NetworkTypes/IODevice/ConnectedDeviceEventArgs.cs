using System;
using System.Net.NetworkInformation;

namespace PRIRORA.NetworkTypes.IODevice
{
    /// <summary>
    /// A device seen (by its MAC address) on one connection of a dual domain equipped device.
    /// </summary>
    public class ConnectedDeviceEventArgs : EventArgs
    {
        public ConnectedDeviceEventArgs(int connectionIndex, PhysicalAddress macAddress)
        {
            ConnectionIndex = connectionIndex;
            MacAddress = macAddress;
        }

        public int ConnectionIndex { get; private set; }

        public PhysicalAddress MacAddress { get; private set; }
    }

    /// <summary>
    /// Announces the devices detected as connected to a dual domain equipped device.
    /// </summary>
    public interface IAnnouncesConnectedDeviceChanged
    {
        event EventHandler<ConnectedDeviceEventArgs> ConnectedDeviceChanged;
    }
}
