/*
 * A check that returns a bool verdict for one DanteDeviceDriver.
 */
namespace PRIRORA.DraneNo.IODevice
{
    public interface IChecksDetectedDevices
    {
        bool CheckDevice(DanteDeviceDriver danteDevice);
    }
}
