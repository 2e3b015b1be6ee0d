/*
 * Base class for the serial commands; it holds the device that each derived command's handler acts
 * on.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    abstract class SerialConnectionCommand
    {
        protected readonly IHostsConfigurableSerialConnection device;

        protected SerialConnectionCommand(IHostsConfigurableSerialConnection device)
        {
            this.device = device;
        }
    }
}
