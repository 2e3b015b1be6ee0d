/*
 * Exposes a component's firmware version as an integer.
 */
namespace PRIRORA.IODevice
{
    public interface IHasFirmware
    {
        int FirmwareVersion { get; }
    }
}
