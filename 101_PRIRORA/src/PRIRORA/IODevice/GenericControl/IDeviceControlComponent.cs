/*
 * A component whose device driver can be read and replaced.
 */
namespace PRIRORA.IODevice.GenericControl
{
    public interface IDeviceControlComponent
    {
        DeviceDriverBase DeviceDriver { get; set; }
    }
}
