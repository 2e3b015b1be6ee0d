/*
 * Event arguments for device events raised by Dante device drivers, exposing the driver typed as
 * DanteDeviceDriver.
 */
using PRIRORA.IODevice;

namespace PRIRORA.DraneNo.IODevice
{
    public class DanteDeviceEventArgs : DeviceEventArgs
    {
        public DanteDeviceEventArgs (DanteDeviceDriver danteDevice) : base (danteDevice)
        { }
        public DanteDeviceDriver DanteDevice { get { return DeviceDriver as DanteDeviceDriver; } }
    }
}
