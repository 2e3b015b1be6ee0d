/*
 * Builds the SplitMode console command, which either lists the stored split-mode port pairs as a
 * table or asks EngineConfigManager to set or clear split mode for one pair and reports the
 * outcome. Three optional arguments are read: the two port numbers and a t/f flag. The command
 * checks which of them were supplied before calling CloneDevice.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.DanteHC.Bridge.Config;

namespace BroadcastAudioServer
{
    /// <summary>
    /// Provides 'naggy' commands relating the configuration of HC devices.
    /// </summary>
    static class SplitModeCommands
    {
        private const string FirstConnection = "Port 1";
        private const string SecondConnection = "Port 2";
        private const string SetArgument = "Set";

        /// <summary>
        /// Renders each pair as one row, with Port1 under "First connection" and Port2 under
        /// "Second connection".
        /// </summary>
        private static readonly Tabulator<SplitModePortPair> Tabulator = new Tabulator<SplitModePortPair>(
            new ColumnDefinition<SplitModePortPair>("First connection", pair => pair.Port1),
            new ColumnDefinition<SplitModePortPair>("Second connection", pair => pair.Port2));
        
        public static Cmd FormatPciture
        {
            get { return new Cmd("SplitMode", "Configures split mode on a Link Card. Omit all arguments to see the current configuration.",
                new CmdArgsDelegate(ConfigureSplitMode),
                new OptionalArgument(FirstConnection, "The 1-based number of the first port connected to the link card."),
                new OptionalArgument(SecondConnection, "The 1-based number of the second port connected to the link card."),
                new OptionalArgument(SetArgument, "'t' to set split mode, 'f' to un-set split mode.")); }
        }

        private static void ConfigureSplitMode(UserArgumentValues userArgumentValues)
        {
            bool splitMode;
            // Each call reports through its return value and writes the parsed value to its out
            // parameter; the checks below act only on the three returned flags.
            bool noSplitmodeStrArg = userArgumentValues.GetBoolValueForArgument(SetArgument, out splitMode);

            int port1;
            bool noPrimaryPort = userArgumentValues.GetInt32ValueForArgument(FirstConnection, out port1);

            int port2;
            bool noPort2 = userArgumentValues.GetInt32ValueForArgument(SecondConnection, out port2);

            // The table is printed only when all three calls return false, matching the help
            // text's "omit all arguments".
            if (!noSplitmodeStrArg && !noPrimaryPort && !noPort2)
            {
                Console.WriteLine(Tabulator.Tabulate(Singleton<EngineConfigManager>.Instance.LoadClient()));
                return;
            }

            // Rejects input where exactly one of the two port calls returned true.
            if (noPrimaryPort != noPort2)
            {
                Console.WriteLine("Either both or neither of the ports should be specified.");
                return;
            }

            // CloneDevice's result is false only when the ports fail its pair validation, so "not
            // successful" means an invalid pair, not a failed write.
            bool attemptSucceeded = Singleton<EngineConfigManager>.Instance.CloneDevice(port1, port2, splitMode);
            string splitModeDescr = splitMode ? "Set" : "Un-set";
            string successCode = attemptSucceeded ? "successful" : "not successful";
            Console.WriteLine("Attempt to {0} split mode for ports {1} and {2} was {3}", splitModeDescr, port1, port2, successCode);
        }
    }
}
