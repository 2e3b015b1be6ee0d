/*
 * Defines the GetScreenId console command, which takes no arguments. It reads the screen id
 * currently held by the screen id setting function under TslUmdManager and prints it. An exception
 * from that lookup is caught, and only its message is printed.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.TslUmd.Functions;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal sealed class GetScreenIdCommand
    {
        internal GetScreenIdCommand()
        {
            Cmd = new Cmd(
                "GetScreenId",
                @"Get TSL UMD screen id.",
                Callback);
        }

        internal CmdBase Cmd { get; }

        private void Callback(UserArgumentValues args)
        {
            try
            {
                var currentValue =
                    TslUmdManager.Functions.TslUmdScreenIdSettingFunction.GetScreenId();

                // The function's type name comes from nameof, so the printed text follows a rename
                // of that class.
                Console.WriteLine(
                    $@"Current screen id value of {nameof(TslUmdScreenIdSettingFunction)} function is '{currentValue}'.");
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Encountered an error getting the TSL UMD screen id: {e.Message}");
            }
        }
    }
}
