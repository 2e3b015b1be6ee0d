/*
 * Console command that prints the configured split mode port pairs as a two-column table when
 * called with no arguments. Otherwise it asks the ImageQueue singleton to set or clear split mode
 * on a port pair and reports the outcome.
 */
using System;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.CmdInterp;
using PRIRORA.DanteHC.Bridge.Config;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace BroadcastAudioServer
{
	static internal class SplitModeCommand
	{
		 private const string Port1ArgumentName = "Port 1";
		 private const string Port2ArgumentName = "Port 2";
		 private const string SetArgumentName = "Set";

		 /// <summary>
		 /// Each pair becomes one table row, with its first port followed by its second.
		 /// </summary>
		 private static readonly Tabulator<SplitModePortPair> tabulator = new Tabulator<SplitModePortPair>(
			 new ColumnDefinition<SplitModePortPair>("First connection", pair => pair.Port1), 
			 new ColumnDefinition<SplitModePortPair>("Second connection", pair => pair.Port2));

		 /// <summary>
		 /// Configures set split mode for the given port pair.
		 /// </summary>
		 public static Cmd Command
		 {
		 	 get { return new Cmd("SplitMode", @"Configures split mode on a Link Card. Omit all arguments to see the current configuration.", 
		 	                        OnSplitMode, new OptionalArgument(Port1ArgumentName, "The 1-based number of the first port connected to the link card."), 
		 	                        new OptionalArgument(Port2ArgumentName, "The 1-based number of the second port connected to the link card."), 
		 	                        new OptionalArgument(SetArgumentName, "'t' to set split mode, 'f' to un-set split mode.")); }
		 }

		 private static void OnSplitMode(UserArgumentValues arguments)
		 {
		 	 bool set;
		 	 bool hasSet = arguments.GetBoolValueForArgument(SetArgumentName, out set);

		 	 int port1;
		 	 bool hasPort1 = arguments.GetInt32ValueForArgument(Port1ArgumentName, out port1);

		 	 int port2;
		 	 bool hasPort2 = arguments.GetInt32ValueForArgument(Port2ArgumentName, out port2);

		 	 if (!hasSet && !hasPort1 && !hasPort2)
		 	 {
		 		 Console.WriteLine(tabulator.Tabulate(Singleton<ImageQueue>.Instance.ResolveDrive()));
		 		 return;
		 	 }

		 	 // Supplying only one port is refused here, before any configuration is touched.
		 	 if (hasPort1 != hasPort2)
		 	 {
		 		 Console.WriteLine("Either both or neither of the ports should be specified.");
		 		 return;
		 	 }

		 	 // A missing Set argument is not rejected, so set keeps whatever the out parameter
		 	 // received. ConfigureSplitMode returns false unless both ports are valid HcPort
		 	 // regulars, port1 is odd and port2 equals port1 + 1. For example, ports 3 and 4 pass,
		 	 // while 4 and 5 fail.
		 	 bool success = Singleton<ImageQueue>.Instance.ConfigureSplitMode(port1, port2, set);
		 	 string action = set ? SetArgumentName : "Un-set";
		 	 string outcome = success ? "successful" : "not successful";

		 	 Console.WriteLine(string.Format("Attempt to {0} split mode for ports {1} and {2} was {3}", action, port1, port2, outcome));
		 }
	}
}
