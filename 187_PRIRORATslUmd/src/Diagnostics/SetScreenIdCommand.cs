/*
 * Defines the SetScreenId console command, which reads one mandatory screen id argument and hands
 * it to the screen id setting function under TslUmdManager. That function returns false for a
 * value equal to the current id or outside 0 to 65535, and this callback then prints a refusal
 * instead of the success message. A value that cannot be read as a screen id stops the callback
 * earlier.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.TslUmd.Functions;

namespace PRIRORA.TslUmd.Diagnostics
{
    internal sealed class SetScreenIdCommand
    {
        private const string ScreenIdArgumentName = @"Screen Id";

        internal SetScreenIdCommand()
        {
            Cmd = new Cmd(
                "SetScreenId",
                @"Set TSL UMD screen id.",
                Callback,
                new MandatoryArgument(ScreenIdArgumentName, "The new screen id."));
        }

        internal CmdBase Cmd { get; }

        private void Callback(UserArgumentValues args)
        {
            try
            {
                if (!args.GetUshortValueForArgument(ScreenIdArgumentName, out var screenIdValue))
                {
                    Console.WriteLine(@"Screen Id value was not sufficient.");
                    return;
                }

                // Example: with the id at 0, entering 0 is refused as unchanged, while entering 5
                // is stored through SetValue.
                if (!TslUmdManager.Functions.TslUmdScreenIdSettingFunction.SetScreenId(screenIdValue))
                {
                    Console.WriteLine(
                        $@"Screen id '{screenIdValue}' was not set as it isn't a different and valid screen id number.");
                    return;
                }

                Console.WriteLine(
                    $@"Function {nameof(TslUmdScreenIdSettingFunction)} now set with screen id '{screenIdValue}'.");
            }
            catch (Exception e)
            {
                Console.WriteLine($@"Encountered an error setting the TSL UMD screen id: {e.Message}");
            }
        }
    }
}
