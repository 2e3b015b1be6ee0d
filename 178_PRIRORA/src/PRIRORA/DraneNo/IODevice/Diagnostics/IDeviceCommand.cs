/*
 * Builds a CmdBase command object for a device diagnostic.
 */
using PRIRORA.CmdInterp;

namespace PRIRORA.DraneNo.IODevice.Diagnostics
{
    public interface IDeviceCommand
    {
        CmdBase BuildCmd();
    }
}
