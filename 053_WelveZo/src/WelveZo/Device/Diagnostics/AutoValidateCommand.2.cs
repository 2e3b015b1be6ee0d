/*
 * Turns auto-validation on or off for the TX buffers of PRIRORA ConMon devices from the command
 * line. Execute reads an optional device-name fragment and a mandatory boolean state. It then
 * selects the matching PriroraConMonDevice instances from DeviceRegistry, or every such device
 * when no fragment is given. Finally it calls SetAutoValidateDevice on each selected device's
 * TxBuffer and prints one line per device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    /// <summary>
    /// The MEF Export attribute lets a composition container discover this class as a Command.
    /// </summary>
    [Export(typeof(Command))]
    internal sealed class AutoValidateCommand : Command
    {
        private const string DeviceArgument = "device";
        private const string StateArgument = "state";

        public AutoValidateCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("AutoVALidate", "Auto Validate PRIRORA ConMon devices after sending buffered messages.", Execute
                    , new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts auto-validation; false stops auto-validation.")
                    , new OptionalArgument(DeviceArgument, "Part name (case-insensitive) of the device to configure. (Otherwise applied to ALL devices)"));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // Get the args and apply the bool to all those devices.
            string deviceName = null;
            string nameFragment = null;
            bool filterByName = false;

            // Presence is checked before the value is read, so filtering starts only when a device
            // value was both supplied and read. The fragment is lowered once here and compared
            // below against each lowered device name.
            if (args.ArgumentIsPresent(DeviceArgument) && args.GetValueForArgument(DeviceArgument, out deviceName))
            {
                filterByName = true;
                nameFragment = deviceName.ToLower();
            }

            // If the state can't be read, the command stops before any device is touched.
            if (!args.GetBoolValueForArgument(StateArgument, out bool state)) { return; }

            PriroraConMonDevice[] devices;
            if (filterByName)
            {
                devices = DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>().Where(delegate(PriroraConMonDevice device) { return device.Name.ToLower().Contains(nameFragment); })
                    .ToArray();
                // An empty match is reported only when a filter was given. With no filter and no
                // registered devices, the loop below simply prints nothing.
                if (devices.Length == 0)
                {
                    Console.WriteLine("Failed to resolve \"{0}\" to a device.", deviceName);
                    return;
                }
            }
            else
            {
                devices = DeviceRegistry
                    .Instance.AllDevices.OfType<PriroraConMonDevice>()
                    .ToArray();
            }

            foreach (PriroraConMonDevice priroraConMonDevice in devices)
            {
                priroraConMonDevice.TxBuffer.SetAutoValidateDevice(state);
                Console.WriteLine("Set Auto Validation state to {0} for {1}.", state, priroraConMonDevice);
            }
        }
    }
}
