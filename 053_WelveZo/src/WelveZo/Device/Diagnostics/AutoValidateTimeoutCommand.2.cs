/*
 * Reads or changes the auto-validation timeout, in milliseconds, through TxManagerController. The
 * single timeout argument is optional, which is what lets one command act as both getter and
 * setter.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    internal sealed class AutoValidateTimeoutCommand : Command
    {
        private const string TimeoutArgument = "timeout";

        public AutoValidateTimeoutCommand() { }

        public override CmdBase BuildCmd
        {
            get
            {
                return new Cmd("AutoVALidateTimeout", "Timeout for PRIRORA ConMon device Auto Validation.",
                    Execute
                    , new OptionalArgument(TimeoutArgument, "New timeout value in milliseconds. (Otherwise, will display current value")
                );
            }
        }

        private void Execute(UserArgumentValues args)
        {
            // A readable uint is applied as given, so a value of 5000 sets a 5000 ms timeout. When
            // GetUInt32ValueForArgument returns false, the command only reports the current value
            // and changes nothing.
            if (args.GetUInt32ValueForArgument(TimeoutArgument, out uint timeout))
            {
                TxManagerController.SetAutoValidateTimeout(timeout);
                Console.WriteLine("Set Auto Validation Timeout to {0} ms.", timeout);
            }
            else
            {
                uint autoValidateTimeout = TxManagerController.GetAutoValidateTimeout();
                Console.WriteLine("Current Auto Validation Timeout: {0} ms.", autoValidateTimeout);
            }
        }
    }
}
