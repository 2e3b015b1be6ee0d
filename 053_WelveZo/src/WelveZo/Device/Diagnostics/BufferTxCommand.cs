/*
 * Console command that starts or stops TX buffering on PRIRORA ConMon devices chosen by exact
 * name. Execute needs both the device name and the boolean state and returns silently if either
 * cannot be read. It then matches registry devices by exact name and reports when none match. Each
 * match has StartBuffering or StopBuffering called on its TxBuffer, with the command instance
 * itself as the argument, and gets its own success or failure line.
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
    sealed class BufferTxCommand : Command
    {
        const string DeviceArgument = "device";
        const string StateArgument = "state";

        public BufferTxCommand()
        {
        }

        public override PRIRORA.CmdInterp.CmdBase BuildCmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd("BUFFERTX", "Configures TX buffering on PRIRORA ConMon devices.", Execute,
                    new MandatoryArgument(DeviceArgument, "Exact name (case-sensitive) of the device to configure."),
                    new MandatoryArgument(StateArgument, "Boolean state to be applied: true starts TX buffering; false stops buffering and causes all buffered data to be transmitted.")
                    );
            }
        }

        void Execute(UserArgumentValues arguments)
        {
            string deviceName;
            if (!arguments.GetValueForArgument(DeviceArgument, out deviceName))
            {
                return;
            }

            bool state;
            if (!arguments.GetBoolValueForArgument(StateArgument, out state))
            {
                return;
            }

            // String.Equals here is an ordinal, case-sensitive comparison, so "Amp1" does not
            // select "amp1". Several devices sharing one name are all affected.
            var matches = (from d in DeviceRegistry.Instance.AllDevices.OfType<PriroraConMonDevice>()
                           where String.Equals(d.Name, deviceName)
                           select d).ToArray();
            if (matches.Length == 0)
            {
                Console.WriteLine("Failed to resolve \"{0}\" to a device.", deviceName);
                return;
            }

            foreach (var match in matches)
            {
                var target = match.TxBuffer;
                // The bool returned by the buffer call only picks the wording of the message
                // below; the loop carries on to the next device either way.
                var success = state ? target.StartBuffering(this) : target.StopBuffering(this);
                Console.WriteLine("{0} set TX buffering state to {1} for {2}.", success ? "Successfully " : "Failed to ", state, match);
            }
        }
    }
}
