/*
 * Defines the ControlMessageTimeout command, which sets or shows DanteAPI.ConMonClient's control
 * message timeout in milliseconds.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ControlMessageTimeoutCommand : Command
    {
        public override CmdBase Cmd => new Cmd("ControlMessageTimeout", "Set/show the control message timeout in msecs.", DoControlMessageTimeout,
            new OptionalArgument("timeoutMs", "The timeout to set in msecs."));

        private static void DoControlMessageTimeout(UserArgumentValues args)
        {
            uint timeout;
            // Setting needs timeoutMs both present and parsable as a uint, so "500" sets 500 ms; a
            // missing or unparsable value falls through to the else branch, which only prints the
            // current timeout.
            if (args.ArgumentIsPresent("timeoutMs") && args.GetUInt32ValueForArgument("timeoutMs", out timeout))
            {
                System.Console.WriteLine($"Setting control message timeout to {timeout} msec");
                DanteAPI.ConMonClient.ControlMessageTimeoutMs = timeout;
            }
            else
                System.Console.WriteLine(
                    $"Control message timeout is {DanteAPI.ConMonClient.ControlMessageTimeoutMs} msec");
        }
    }
}
