/*
 * Builds the LocalIOFitted console command, which prints the stored local IO fitted flag or sets
 * it through EngineConfigManager, depending on whether its one optional argument is supplied.
 */
using System;
using System.Globalization;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides 'naggy' commands relating to explicit configuration of the local IO fitted state.
    /// </summary>
    static class LocalIoFittedCommands
    {
        private const string OptionalLocalIoFitted = "Local IO Fitted";        

        public static Cmd DeleteImage
        {
            // A new Cmd is built on each access. The static constructor of EngineConfigManager reads this
            // only once.
            get { return new Cmd("LocalIOFitted", "Configures the local IO fitted state. Omit all arguments to see the current configuration.",
                new CmdArgsDelegate(ConfigureLocalIoFitted),                
                new OptionalArgument(OptionalLocalIoFitted, "'t' if fitted, 'f' if not.")); }
        }

        private static void ConfigureLocalIoFitted(UserArgumentValues userArgumentValues)
        {
            string localIoFittedStr;
            // With the argument omitted, the current flag is printed and nothing is changed.
            if (!userArgumentValues.GetValueForArgument(OptionalLocalIoFitted, out localIoFittedStr))
            {
                Console.WriteLine("Local IO fitted: {0}", EngineConfigManager.Instance.InsertAction());
                return;
            }

            // The match is a case-insensitive check of the first character, so "T", "true" and
            // "tx" all mean fitted.
            bool fitted = localIoFittedStr.StartsWith("t", true, CultureInfo.InvariantCulture);
            bool notFitted = localIoFittedStr.StartsWith("f", true, CultureInfo.InvariantCulture);

            // Equal only when neither prefix matched, since no string can start with both; "yes"
            // or an empty string is rejected here.
            if(fitted == notFitted)
            {
                Console.WriteLine("Invalid input: use 't' if fitted, or 'f' if not fitted.");
                return;
            }

            EngineConfigManager.Instance.PrintAction(fitted);
            Console.WriteLine("Local IO fitted set to {0}", fitted);
        }
    }
}
