/*
 * Registers a NAME command on a command level. When the command runs, it looks up the device at a
 * fixed index on a devices host and prints that device's name to the console. The host and index
 * are captured at construction, so the lookup is repeated each time the command runs.
 */
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Diagnostics
{
    /// <summary>
    /// A command that prints out the name of the device at the specified index.
    /// </summary>
    public class IndexedDeviceNameCommand
    {
        private readonly IHostsDevices m_devicesHost;

        private readonly int m_deviceIndex;

        /// <summary>
        /// Creator of such a command.
        /// </summary>
        public IndexedDeviceNameCommand(IHostsDevices devicesHost, int deviceIndex, CmdLevel cmdLevel)
        {
            PriroraAssert.Assert(null != devicesHost, "devicesHost != null");
            PriroraAssert.Assert(null != (object)cmdLevel, "cmdLevel != null");

            m_devicesHost = devicesHost;
            m_deviceIndex = deviceIndex;

            // The help text includes the index, so index 2 reads "Displays the name of the device
            // at index 2".
            cmdLevel.AddCmd(new Cmd("NAME", string.Format("Displays the name of the device at index {0}", deviceIndex), Execute));
        }

        private void Execute()
        {
            var device = m_devicesHost.GetDeviceAtIndex(m_deviceIndex);
            // A null device is reported with a message rather than dereferenced.
            if (null != device)
            {
                System.Console.WriteLine("Device at {0}: \"{1}\"", m_deviceIndex, device.Name);
            }
            else
            {
                System.Console.WriteLine("No device at index {0}", m_deviceIndex);
            }
        }
    }
}
