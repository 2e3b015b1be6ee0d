/*
 * Forces PRIRORA ConMon devices to revalidate from the command line. It acts on every known
 * device, or only on those whose name contains a case-insensitive fragment. For each selected
 * device it logs a warning on the device's TraceSource. It then calls Invalidate and, only if that
 * succeeds, Validate on the device's IValidatesState, printing which step failed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    internal sealed class RevalidateCommand : Command
    {
        private const string DeviceNameArgument = "device name";

        public RevalidateCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("REVALIDATE", "Revalidates device(s) by requesting a bulk status update.", Execute
                    , new OptionalArgument(DeviceNameArgument, "Device name fragment to filter results by (case insensitive)."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            DeviceNameFilter nameFilter = new DeviceNameFilter();
            IEnumerable<PriroraConMonDevice> devices = DeviceRegistry
                .Instance.AllDevices.OfType<PriroraConMonDevice>();
            // When no fragment is given, the unfiltered registry sequence is used, so every
            // PriroraConMonDevice is revalidated.
            if (args.GetValueForArgument(DeviceNameArgument, out nameFilter.nameFragment))
            {
                devices = devices.Where(nameFilter.Matches).ToArray();
            }

            foreach (PriroraConMonDevice priroraConMonDevice in devices)
            {
                priroraConMonDevice.TraceSource.TraceEvent(TraceEventType.Warning, 0, "Revalidating via command line.");
                Console.WriteLine("Revalidating {0}.", priroraConMonDevice);
                IValidatesState state = priroraConMonDevice.State;
                // Validate runs only after a successful Invalidate. A failed Invalidate prints its
                // own message, leaves that device without a Validate call, and the loop moves on
                // to the next device.
                if (!state.Invalidate())
                {
                    Console.WriteLine("Failed to invalidate {0}.", priroraConMonDevice);
                }
                else if (!state.Validate())
                {
                    Console.WriteLine("Failed to validate {0}.", priroraConMonDevice);
                }
            }
        }

        private sealed class DeviceNameFilter
        {
            public string nameFragment;

            public DeviceNameFilter() { }

            internal bool Matches(PriroraConMonDevice device)
            {
                return device.Name.ToLower().Contains(this.nameFragment.ToLower());
            }
        }
    }
}
