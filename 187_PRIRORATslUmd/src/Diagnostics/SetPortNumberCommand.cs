/*
 * Defines the SetPortNumber console command, which reads one mandatory port argument and hands it
 * to the service port function under TslUmdManager. That function refuses a value equal to the
 * current port or outside 1 to 65535, and the refusal is printed with nothing changed. An accepted
 * value is stored by the function, whose UpdateHardware override passes the port to the UDP and
 * TCP clients.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.TslUmd.Functions;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal sealed class SetPortNumberCommand
    {
        private const string PortNumberArgumentName = @"Port Number";

        internal SetPortNumberCommand()
        {
            Cmd = new Cmd(
                "SetPortNumber",
                @"Set TSL UMD port number.",
                Callback,
                new MandatoryArgument(PortNumberArgumentName, "The new port number."));
        }

        internal CmdBase Cmd { get; }

        private void Callback(UserArgumentValues args)
        {
            try
            {
                if (!args.GetUshortValueForArgument(PortNumberArgumentName, out var portNumber))
                {
                    Console.WriteLine(@"Port Number value was not sufficient.");
                    return;
                }
                
                // Example: with the port at 16005, entering 16005 or 0 gives false here and the
                // refusal message, while entering 16010 is stored.
                if (!TslUmdManager.Functions.TslUmdServicePortFunction.SetPortNumber(portNumber))
                {
                    Console.WriteLine($@"Port number '{portNumber}' was not set as it isn't a different and valid port number.");
                    return;
                }

                Console.WriteLine(
                    $@"Port number '{portNumber}' now sent to port number function 'SetValue' method and should update accordingly.");
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Encountered an error setting the TSL UMD port number: {e.Message}");
            }
        }
    }
}
