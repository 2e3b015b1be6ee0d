/*
 * Wraps a caller-supplied action in a console command that takes one mandatory bool argument. When
 * the command runs and the argument parses, the action receives that bool and a confirmation line
 * is printed.
 */
namespace DraneNo.IODevice.GenericControl
{
    using PRIRORA.CmdInterp;
    using System;

    internal class SetAllDevicesPublishingSnmpCommand
    {
        /// <summary>
        /// Also used in the printed confirmation.
        /// </summary>
        private const string commandName = "SetAllDevicesAsPublishingSnmp";

        /// <summary>
        /// Invoked once per successful command run with the parsed flag.
        /// </summary>
        private readonly Action<bool> setAllPublishing;
        private readonly Cmd cmd;

        public SetAllDevicesPublishingSnmpCommand(Action<bool> setAllPublishing)
        {
            this.setAllPublishing = setAllPublishing;

            this.cmd = new Cmd(
                SetAllDevicesPublishingSnmpCommand.commandName,
                "Command to set the value of all 'IsDevicePublishingSnmp' led switches for Dante devices.",
                this.Execute,
                new Argument[] { new MandatoryArgument("IsDevicePublishingSnmp", "Bool True/False (t/f) to indicate whether all currently hosted Dante devices should publish SNMP info.", new object[0]) });
        }

        public Cmd Cmd
        {
            get
            {
                return this.cmd;
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // If the argument cannot be read as a bool, nothing is called and nothing is printed.
            if (args.GetBoolValueForArgument("IsDevicePublishingSnmp", out bool e))
            {
                this.setAllPublishing(e);
                Console.WriteLine(string.Format("{0} command called with argument {1}", SetAllDevicesPublishingSnmpCommand.commandName,  e));
            }
        }
    }
}
