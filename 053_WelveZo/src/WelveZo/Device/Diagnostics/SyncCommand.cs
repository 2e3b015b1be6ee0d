/*
 * Pushes unsynchronised parameter states out to PRIRORA ConMon devices from the command line.
 * SelectDevices builds a lazy sequence of the registry's PriroraConMonDevice instances, filtered
 * by name when a name is given. SynchroniseDevices keeps those whose Synchroniser reports they are
 * not synchronised. It then calls Synchronise on each, logging a trace warning and printing
 * progress and any failures.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    internal sealed class SyncCommand : Command
    {
        private const string DeviceNameArgument = "deviceName";

        public SyncCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("SYNC", "Attempts to synchronise devices by pushing out any unsynchronised parameter states.", Execute
                    , new OptionalArgument(DeviceNameArgument, "Full or partial name of the device(s) to be synchronised; omit to target all known devices."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            SynchroniseDevices(SelectDevices(args));
        }

        private IEnumerable<PriroraConMonDevice> SelectDevices(UserArgumentValues args)
        {
            DeviceNameFilter nameFilter = new DeviceNameFilter();
            IEnumerable<PriroraConMonDevice> devices = DeviceRegistry
                .Instance.AllDevices.OfType<PriroraConMonDevice>();
            if (args.GetValueForArgument(DeviceNameArgument, out nameFilter.nameFragment))
            {
                // There is no ToArray here, so the Where is deferred. The registry is enumerated
                // and names are matched only when SynchroniseDevices materialises the sequence.
                devices = devices.Where(nameFilter.Matches);
            }

            return devices;
        }

        private static void SynchroniseDevices(IEnumerable<PriroraConMonDevice> devices)
        {
            // Find any devices to synchronise
            PriroraConMonDevice[] unsynchronisedDevices = devices.Where(delegate(PriroraConMonDevice device) { return !device.Synchroniser.IsSynchronised; })
                .ToArray();
            // Devices already in sync are dropped before this check, so "No devices to
            // synchronise." also appears when devices matched but all of them were in sync.
            if (unsynchronisedDevices.Length == 0)
            {
                Console.WriteLine("No devices to synchronise.");
            }
            else
            {
                foreach (PriroraConMonDevice priroraConMonDevice in unsynchronisedDevices)
                {
                    priroraConMonDevice.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0, "Synchronising via command line.");
                    // string.Format renders a null Context as empty text, which leaves an empty
                    // pair of parentheses.
                    string deviceDescription = string.Format("{0} ({1})", priroraConMonDevice.Name, priroraConMonDevice.Context);
                    Console.WriteLine("Synchronising {0}.", deviceDescription);
                    // A failed Synchronise is reported, and the loop continues with the next
                    // device.
                    if (!priroraConMonDevice.Synchroniser.Synchronise())
                    {
                        Console.WriteLine("Failed to synchronise {0}.", deviceDescription);
                    }
                }
            }
        }

        private sealed class DeviceNameFilter
        {
            public string nameFragment;

            public DeviceNameFilter() { }

            internal bool Matches(PriroraConMonDevice device)
            {
                // Unlike the other commands' name filters, this match is case-sensitive: the
                // fragment "Amp" matches "Amp 3" but not "amp 3".
                return device.Name.Contains(this.nameFragment);
            }
        }
    }
}
