/*
 * Provides the "Purge" command, which removes Dante devices that aren't online. It purges either
 * one device matched by name or every offline device, delegates the work to the imported Purger,
 * and prints the outcome.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Diagnostics;
using PRIRORA.DraneNo.IODevice.Destruction;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
    sealed class PurgeCommand : IDeviceCommand
    {
        public const string purgeCmdName = "Purge";
        public const string purgeCmdDescription =
            "Removes Dante devices that aren't online from the local system.";

        [Import]
        private Purger purger;

        public static readonly OptionalArgument deviceNameArgument =
            new OptionalArgument("deviceName", "Optional name of a device, which may be full or partial.");

        public CmdBase BuildCmd()
        {
            return new Cmd(purgeCmdName,
                purgeCmdDescription, purge, deviceNameArgument);
        }

        /// <summary>
        /// A supplied deviceName takes priority and returns early, so the purge of all offline
        /// devices runs only when the argument is absent.
        /// </summary>
        private void purge(UserArgumentValues userData)
        {
            string name;
            if (userData.GetValueForArgument(deviceNameArgument.Name, out name))
            {
                this.purgeDevice(name);
                return;
            }

            this.purgeAllNonOnlineDevices();
        }

        private void purgeDevice(string name)
        {
            string purgedDevice;
            // A count of zero is reported as a failure with the name the user typed. Otherwise the
            // message uses purgedDevice, the name the Purger reports, which can differ from a
            // partial input.
            if (this.purger.PurgeDevicesByName(name, out purgedDevice) == 0)
            {
                System.Console.WriteLine(
                    "Failed to purge \"{0}\" from the system.", name);
            }
            else
            {
                System.Console.WriteLine("Purged {0}.", purgedDevice);
            }
        }

        private void purgeAllNonOnlineDevices()
        {
            int count = this.purger.PurgeAllDevicesNotOnline();
            if (0 == count)
            {
                System.Console.WriteLine(
                    "No devices could be purged at the present time.");
            }
            else
            {
                // The plural suffix is added only for counts above one: 1 prints "Purged 1
                // device." and 3 prints "Purged 3 devices."
                System.Console.WriteLine(
                    "Purged {0} device{1}.", count, count > 1 ? "s" : string.Empty);
            }
        }
    }
}
