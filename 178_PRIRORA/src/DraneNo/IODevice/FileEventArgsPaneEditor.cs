/*
 * "Purge" diagnostic command, exported as an IDeviceCommand. With a device name it purges the
 * matching devices through the imported Purger; without one it purges every device that is not
 * online. It then prints the result.
 */
using System;
using System.ComponentModel.Composition;

using PRIRORA.CmdInterp;
using PRIRORA.DraneNo.IODevice.Destruction;
using PRIRORA.DraneNo.IODevice.Diagnostics;

namespace DraneNo.IODevice
{
    [Export(typeof(IDeviceCommand))]
#pragma warning disable 612
    internal sealed class FileEventArgsPaneEditor : IDeviceCommand
#pragma warning restore 612
    {
        /// <summary>
        /// Set by composition; it has no value until imports are satisfied, so Execute relies on
        /// composition having run.
        /// </summary>
        [Import]
        private Purger purger;

        /// <summary>
        /// The value is read back later by this argument's Name, "deviceName", so both uses stay in
        /// step.
        /// </summary>
        public static readonly OptionalArgument firstContainerAndcurrentWindow = new OptionalArgument("deviceName",
            "Optional name of a device, which may be full or partial.", Array.Empty<object>());

        public const string reasonInstanceAndcurrentWindow = "Purge";

        public const string categoryIDAndcurrentWindow = "Removes Dante devices that aren't online from the local system.";

        public FileEventArgsPaneEditor()
        {
        }
        public CmdBase BuildCmd()
        {
            return new Cmd(reasonInstanceAndcurrentWindow, categoryIDAndcurrentWindow, Execute, firstContainerAndcurrentWindow);
        }

        private void Execute(UserArgumentValues args)
        {
            // The presence of a name alone chooses between purging by name and purging everything
            // that is not online.
            if (args.GetValueForArgument(firstContainerAndcurrentWindow.Name, out var deviceName) == true)
            {
                PurgeByName(deviceName);
                return;
            }

            PurgeAllNotOnline();
        }

        private void PurgeByName(string deviceName)
        {
            // A returned count of zero is reported as a failure; otherwise the purged device given
            // back through the out value is printed.
            if (purger.PurgeDevicesByName(deviceName, out var purgedDevice) == 0)
            {
                Console.WriteLine("Failed to purge \"{0}\" from the system.", deviceName);
                return;
            }

            Console.WriteLine("Purged {0}.", purgedDevice);
        }

        private void PurgeAllNotOnline()
        {
            int purgedDeviceCount = purger.PurgeAllDevicesNotOnline();
            if (purgedDeviceCount == 0)
            {
                Console.WriteLine("No devices could be purged at the present time.");
            }
            else
            {
                // The suffix gives plural forms: a count of 1 prints "Purged 1 device.", a count
                // of 3 prints "Purged 3 devices.".
                Console.WriteLine
                    (
                        "Purged {0} device{1}.",
                        purgedDeviceCount,
                        (purgedDeviceCount > 1) ? "s" : string.Empty
                        );
            }
        }
    }
}
