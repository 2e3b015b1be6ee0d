/*
 * Defines the GetPortNumber console command. Its callback reads the current value of the service
 * port function held by TslUmdManager and prints it. Any exception is caught, and only its message
 * is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.TslUmd.Functions;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal sealed class GetPortNumberCommand
    {
        internal GetPortNumberCommand()
        {
            Cmd = new Cmd(
                "GetPortNumber",
                @"Get TSL UMD port number.",
                Callback);
        }

        internal CmdBase Cmd { get; }

        private void Callback(UserArgumentValues args)
        {
            try
            {
                var portNumber =
                    TslUmdManager.Functions.TslUmdServicePortFunction.GetPortNumber();

                Console.WriteLine($@"TSL UMD port number is '{portNumber}'.");
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Encountered an error setting the TSL UMD port number: {e.Message}");
            }
        }
    }
}
