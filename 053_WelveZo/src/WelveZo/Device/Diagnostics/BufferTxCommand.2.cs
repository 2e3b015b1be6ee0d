/*
 * Starts or stops TX buffering on PRIRORA ConMon devices whose name equals the given name exactly.
 * Execute reads the mandatory device name straight into an ExactNameFilter and then reads the
 * boolean state. It gathers every matching PriroraConMonDevice from DeviceRegistry and calls
 * StartBuffering or StopBuffering on each device's TxBuffer, reporting success or failure per
 * device.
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
    [Export(typeof(Command))]
    internal sealed class BufferTxCommand : Command
    {
        private const string DeviceArgument = "device";
        private const string StateArgument = "state";

        public BufferTxCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("BUFFERTX", "Configures TX buffering on PRIRORA ConMon devices.", Execute
                    , new MandatoryArgument(DeviceArgument, "Exact name (case-sensitive) of the device to configure.")
                    , new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts TX buffering; false stops buffering and causes all buffered data to be transmitted."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            ExactNameFilter nameFilter = new ExactNameFilter();
            // The out parameter writes the name directly into the filter's field, so Matches sees
            // it with no further assignment. A missing name ends the command before the state is
            // read.
            if (!args.GetValueForArgument(DeviceArgument, out nameFilter.name))
            {
                return;
            }

            if (!args.GetBoolValueForArgument(StateArgument, out bool state))
            {
                return;
            }

            // Find device with matching name.
            PriroraConMonDevice[] devices = DeviceRegistry.Instance
                .AllDevices.OfType<PriroraConMonDevice>()
                .Where(nameFilter.Matches)
                .ToArray();

            if (devices.Length == 0)
            {
                Console.WriteLine("Failed to resolve \"{0}\" to a device.", nameFilter.name);
                return;
            }

            foreach (PriroraConMonDevice priroraConMonDevice in devices)
            {
                IBuffersTxComponentStates txBuffer = priroraConMonDevice.TxBuffer;
                // The command instance itself is passed to both calls. The result only changes the
                // wording of the report, so a failure on one device doesn't stop the loop.
                bool succeeded = state ? txBuffer.StartBuffering(this) : txBuffer.StopBuffering(this);
                Console.WriteLine("{0} set TX buffering state to {1} for {2}.", succeeded ? "Successfully " : "Failed to ", state, priroraConMonDevice);
            }
        }

        private sealed class ExactNameFilter
        {
            public string name;

            public ExactNameFilter() { }

            internal bool Matches(PriroraConMonDevice device)
            {
                // string.Equals on two strings is ordinal and case-sensitive, so "Amp1" doesn't
                // match "amp1". Several devices with the same name all match.
                return string.Equals(device.Name, this.name);
            }
        }
    }
}
