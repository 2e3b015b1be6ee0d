/*
 * Implements ResetSTats, a command with no arguments that clears the request statistics held by
 * DanteAPI.Devices. If DevicesExists is false, it does nothing and prints nothing.
 */
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Diagnostics.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class ResetStatsCommand : Command
    {
        public override Cmd Cmd
        {
            get
            {
                var cmd = new Cmd
                        (
                            "ResetSTats",
                            "Reset Routing.Devices DAPI request stats",
                            CmdCallback
                        );
                return cmd;
            }
        }

        private static void CmdCallback(UserArgumentValues userArgs)
        {
            // Checking DevicesExists first avoids touching Devices when they do not exist.
            if (DanteAPI.DevicesExists)
                DanteAPI.Devices.ResetStats();
        }
    }
}
