/*
 * Console command that reads or sets the auto-validation timeout, in milliseconds, through the
 * static TxManagerController. When the timeout argument yields an unsigned 32-bit value, that
 * value is applied and echoed back. Otherwise the current timeout is fetched and printed, so
 * running the command with no argument is a query.
 */
using System;
using System.ComponentModel.Composition;
using PRIRORA.DanteDotNet.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.WelveZo.Diagnostics;
using PRIRORA.WelveZo.Device;

namespace WelveZo.Device.Diagnostics
{
    [Export(typeof(Command))]
    sealed class AutoValidateTimeoutCommand : Command
    {
        const string TimeoutArgument = "timeout";

        public AutoValidateTimeoutCommand()
        {
        }

        public override PRIRORA.CmdInterp.CmdBase BuildCmd
        {
            get
            {
                return new PRIRORA.CmdInterp.Cmd("AutoVALidateTimeout", "Timeout for PRIRORA ConMon device Auto Validation.", Execute,
                    new OptionalArgument(TimeoutArgument, "New timeout value in milliseconds. (Otherwise, will display current value")
                    );
            }
        }

        void Execute(UserArgumentValues arguments)
        {
            uint newTimeout;
            if (arguments.GetUInt32ValueForArgument(TimeoutArgument, out newTimeout))
            {
                TxManagerController.SetAutoValidateTimeout(newTimeout);
                Console.WriteLine("Set Auto Validation Timeout to {0} ms.", newTimeout);
            }
            else
            {
                var timeout = TxManagerController.GetAutoValidateTimeout();
                Console.WriteLine("Current Auto Validation Timeout: {0} ms.", timeout);
            }
        }
    }
}
