/*
 * Implements the argument-free ResetSTats command. It resets DanteAPI.Devices statistics only when
 * DevicesExists is true, and otherwise does nothing silently.
 */
namespace DanteDotNet.Diagnostics {
    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;

    internal sealed class ResetStatsCommand : Command
    {
        public override Cmd Cmd => new Cmd("ResetSTats", "Reset Routing.Devices DAPI request stats", CmdCallback);

        private static void CmdCallback(UserArgumentValues args)
        {
            if (DanteAPI.DevicesExists) DanteAPI.Devices.ResetStats();
        }
    }
}
