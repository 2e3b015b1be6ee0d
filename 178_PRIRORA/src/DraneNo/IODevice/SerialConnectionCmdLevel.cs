/*
 * Builds a "SerialConnection" command level for one device and registers the status, get, set,
 * connect and disconnect commands under it. Each command object adds itself to the level in its
 * constructor and keeps the device for its handler.
 */
using PRIRORA.CmdInterp;

namespace DraneNo.IODevice
{
    class SerialConnectionCmdLevel
    {
        readonly CmdLevel cmdLevel;

        internal SerialConnectionCmdLevel(IHostsConfigurableSerialConnection device)
        {
            this.cmdLevel = new CmdLevel("SerialConnection", "Diagnostics for the SerialConnection on the device.");

            new SerialStatusCommand(device, this.CmdLevel);
            new SerialGetCommand(device, this.CmdLevel);
            new SerialSetCommand(device, this.CmdLevel);
            new SerialConnectCommand(device, this.CmdLevel);
            new SerialDisconnectCommand(device, this.CmdLevel);
        }

        public CmdLevel CmdLevel
        {
            get { return cmdLevel; }
        }
    }
}
