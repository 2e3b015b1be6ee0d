/*
 * Console command, exported through MEF as a Command, that turns auto-validation on or off in the
 * TX buffer of PRIRORA ConMon devices held by the device registry. Execute reads an optional
 * device-name fragment and the mandatory boolean state. It then selects either every ConMon device
 * or those whose name contains the fragment, ignoring case. It calls SetAutoValidateDevice on each
 * one's TxBuffer and prints a confirmation line per device.
 */
using System;
using System.ComponentModel.Composition;
using System.Linq;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    sealed class AutoValidateCommand : Command
    {
        const string DeviceArgument = "device";
        const string StateArgument = "state";

        public AutoValidateCommand()
        {
        }

        public override PRIRORA.CmdInterp.CmdBase BuildCmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd("AutoVALidate", "Auto Validate PRIRORA ConMon devices after sending buffered messages.", Execute,
                    new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts auto-validation; false stops auto-validation."),
                    new OptionalArgument(DeviceArgument, "Part name (case-insensitive) of the device to configure. (Otherwise applied to ALL devices)")
                    );
            }
        }

        void Execute(UserArgumentValues arguments)
        {
            string text = null;
            string nameFilter = null;
            if (arguments.ArgumentIsPresent(DeviceArgument)
                && arguments.GetValueForArgument(DeviceArgument, out text))
            {
                // Lowering the fragment once here and each device name in the query gives a
                // case-insensitive substring match, so "amp" selects "Stage AMP 2". The original
                // text is kept for the failure message.
                nameFilter = text.ToLower();
            }

            bool state;
            if (!arguments.GetBoolValueForArgument(StateArgument, out state))
            {
                // A missing or unreadable state ends the command before any device is changed.
                return;
            }

            PriroraConMonDevice[] devices;
            if (nameFilter != null)
            {
                devices = (from d in DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>()
                           where d.Name.ToLower().Contains(nameFilter)
                           select d).ToArray();
                // Only the filtered path reports an empty result; with no filter and no devices,
                // the loop below simply prints nothing.
                if (devices.Length == 0)
                {
                    Console.WriteLine("Failed to resolve \"{0}\" to a device.", text);
                    return;
                }
            }
            else
            {
                devices = DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>().ToArray();
            }

            foreach (var item in devices)
            {
                item.TxBuffer.SetAutoValidateDevice(state);
                Console.WriteLine("Set Auto Validation state to {0} for {1}.", state, item);
            }
        }
    }
}
