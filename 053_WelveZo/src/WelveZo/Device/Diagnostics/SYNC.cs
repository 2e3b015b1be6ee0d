/*
 * Console command, exported through MEF, that pushes unsynchronised parameter state out to
 * devices. SelectDevices builds a lazy query over the registry's ConMon devices, optionally
 * filtered by name. Synchronise runs that query once, keeps only devices whose synchroniser is not
 * yet synchronised, and asks each of them to synchronise.
 */
using System.Collections.Generic;
using System.Linq;
namespace WelveZo.Device.Diagnostics
{
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Diagnostics;
    using System;
    using System.ComponentModel.Composition;
    [Export(typeof(Command))]
    #pragma warning disable IDE1006 // 'Naming Styles'
    sealed class SYNC : Command
    #pragma warning restore IDE1006 // 'Naming Styles'
    {
        private const string DeviceNameArgument = "deviceName";
        public SYNC() : base() { }
        public override CmdBase BuildCmd => new Cmd(
            nameof(SYNC),
            "Attempts to synchronise devices by pushing out any unsynchronised parameter states.",
            Execute,
            new OptionalArgument(DeviceNameArgument, "Full or partial name of the device(s) to be synchronised; omit to target all known devices."));
        private void Execute(UserArgumentValues arguments) =>
            Synchronise(SelectDevices(arguments));
        private IEnumerable<PriroraConMonDevice> SelectDevices(UserArgumentValues arguments)
        {
            var devices = DeviceRegistry.Instance
                .AllDevices
                .OfType<PriroraConMonDevice>().AsEnumerable();
            if (arguments.GetValueForArgument(DeviceNameArgument, out string nameFragment))
                devices = devices.Where(device => device.Name.Contains(nameFragment));
            return devices;
        }
        private static void Synchronise(IEnumerable<PriroraConMonDevice> candidates)
        {
            // Materialised once, so the empty check and the loop see the same set. A fragment that
            // matches nothing and a set where every device is already synchronised both end in the
            // same message.
            var devices = candidates.Where(device => !device.Synchroniser.IsSynchronised).ToArray();
            if (devices.Length == 0)
            {
                Console.WriteLine("No devices to synchronise.");
                return;
            }
            foreach (var device in devices)
            {
                device.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    $"Synchronising via command line.");
                var name = $"{device.Name} ({device.Context})";
                Console.WriteLine($"Synchronising {name}.");
                // A false result is only reported; the remaining devices are still attempted.
                if (!device.Synchroniser.Synchronise())
                    Console.WriteLine($"Failed to synchronise {name}.");
            }
        }
    }
}
