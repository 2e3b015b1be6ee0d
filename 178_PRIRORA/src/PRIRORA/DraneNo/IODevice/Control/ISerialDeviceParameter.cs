/*
 * A parameter that registers a serial connection host and tries refreshing its value, reporting
 * success.
 */
namespace PRIRORA.DraneNo.IODevice.Control
{
    public interface ISerialDeviceParameter
    {
        void RegisterSerialConnectionHost(IHostsSerialConnection serialConnectionHost);
        bool TryRefreshValueFromHost();
    }
}
