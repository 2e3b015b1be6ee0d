/*
 * Serial host contract: connection and permission flags, registering a DeviceParameter under a
 * name for updates, and get and set messages by that name, each returning bool.
 */
using PRIRORA.IODevice.Parameter;

namespace PRIRORA.DraneNo.IODevice
{
    public interface IHostsSerialConnection
    {
        bool IsConnected { get; }
        bool IsConnectionAllowed { get; }
        bool RegisterForParameterUpdates(string parameterName, DeviceParameter parameter);
        bool SendGetMessage(string parameterName);
        bool SendSetMessage(string parameterName, string value);
    }
}
