/*
 * Console command that asks the shared routing devices object to print its request statistics.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
	internal sealed class DisplayStatsCommand : Command
	{
		public override Cmd Cmd => new Cmd("DisplaySTats",
                                          "Display Routing.Devices DAPI request stats",
                                          EnableRegistry);

		private static void EnableRegistry(UserArgumentValues valuesDisposed)
        {
			// If no devices object exists yet, the command prints nothing and returns.
			if (DanteAPI.DevicesExists)
			{
				DanteAPI.Devices.DisplayStats();
			}
		}
	}
}
