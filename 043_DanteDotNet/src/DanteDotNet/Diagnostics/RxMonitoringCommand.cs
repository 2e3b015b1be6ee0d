using PRIRORA.CmdInterp;
using ConMon = PRIRORA.DanteDotNet.Diagnostics.ConMon;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Monitoring command commands
    /// </summary>
    class RxMonitoringCommand : ConMon.Command
    {
        /// <summary>
        /// Node to hold child command menus
        /// </summary>
        private readonly CmdLevel menu;

        /// <summary>
        /// Constructor
        /// </summary>
        internal RxMonitoringCommand()
        {
            // The RXMONitoring menu is built once and returned unchanged by Cmd.
            menu = new CmdLevel("RXMONitoring", "Commands that configure the reception of monitoring messages.");

            // The two child commands are registered in this order.
            menu.AddCmd(new StartMonitoringCommand().Cmd);
            menu.AddCmd(new StopMonitoringCommand().Cmd);
        }

        /// <summary>
        /// Command attach point
        /// </summary>
        public override CmdBase Cmd => menu;
    }
}
