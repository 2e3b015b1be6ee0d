/*
 * Console command, exported through MEF as a Command, that makes devices re-run their state
 * validation. An optional argument limits it to devices whose name contains a given fragment,
 * ignoring case.
 */
using System;
using System.Linq;

namespace WelveZo.Device.Diagnostics
{
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.ConMon;
    using PRIRORA.WelveZo.Device;
    using PRIRORA.WelveZo.Diagnostics;
    using System.ComponentModel.Composition;
    [Export(typeof(Command))]
    #pragma warning disable IDE1006 // 'Naming Styles'
    sealed class REVALIDATE : Command
    #pragma warning restore IDE1006 // 'Naming Styles'
    {
        private const string DeviceNameArgument = "device name";
        public REVALIDATE() : base() { }
        public override CmdBase BuildCmd => new Cmd(
                nameof(REVALIDATE),
                "Revalidates device(s) by requesting a bulk status update.",
                Revalidate,
                new OptionalArgument(DeviceNameArgument,$"Device name fragment to filter results by (case insensitive)."));
        /// <summary>
        /// Each selected device is first invalidated and only then validated. If Invalidate reports
        /// failure, Validate is not attempted. Either failure is printed, and the loop moves on to
        /// the next device.
        /// </summary>
        private void Revalidate(UserArgumentValues arguments)
        {
            var devices = DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>();
            if (arguments.GetValueForArgument(DeviceNameArgument, out string nameFragment))
                devices = devices.Where(device => device.Name.IndexOf(nameFragment, StringComparison.OrdinalIgnoreCase) >= 0).ToArray();
            foreach (var device in devices)
            {
                device.TraceSource.TraceEvent(System.Diagnostics.TraceEventType.Warning, 0,
                    $"Revalidating via command line.");
                System.Console.WriteLine($"Revalidating {device}.");
                IValidatesState validationState = device.State;
                if (!validationState.Invalidate())
                    System.Console.WriteLine($"Failed to invalidate {device}.");
                else if (!validationState.Validate(false))
                    System.Console.WriteLine($"Failed to validate {device}.");
            }
        }
    }
}
