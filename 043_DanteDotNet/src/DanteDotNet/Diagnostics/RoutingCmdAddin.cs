namespace DanteDotNet.Diagnostics {
    using System.ComponentModel.Composition;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;

    /// <summary>
    /// Exported through MEF so the command interpreter discovers the Routing level without a direct
    /// reference.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class RoutingCmdAddin : ICommand
    {
        private readonly CmdLevel routingLevel;

        public RoutingCmdAddin()
        {
            // All routing commands are registered once here; a new command class must be added to
            // this list to be reachable.
            routingLevel = new CmdLevel("Routing", "Routing commands");
            routingLevel.AddCmd(new Aes67SubscribeCommand().Cmd);
            routingLevel.AddCmd(new CloseCommand().Cmd);
            routingLevel.AddCmd(new ConfigureDeviceSwitchVlanCommand().Cmd);
            routingLevel.AddCmd(new DevicesCommand().Cmd);
            routingLevel.AddCmd(new DeviceSystemResetCommand().Cmd);
            routingLevel.AddCmd(new DisplayStatsCommand().Cmd);
            routingLevel.AddCmd(new OpenRemoteCommand().Cmd);
            routingLevel.AddCmd(new PingCommand().Cmd);
            routingLevel.AddCmd(new RenameDeviceCommand().Cmd);
            routingLevel.AddCmd(new RequestsCommand().Cmd);
            routingLevel.AddCmd(new ResetStatsCommand().Cmd);
            routingLevel.AddCmd(new RxFlowsCommand().Cmd);
            routingLevel.AddCmd(new SetDeviceSampleRateCommand().Cmd);
            routingLevel.AddCmd(new SetClockingStatusPreferredMasterCommand().Cmd);
            routingLevel.AddCmd(new SetClockingStatusSyncExternalCommand().Cmd);
            routingLevel.AddCmd(new SubscribeCommand().Cmd);
            routingLevel.AddCmd(new RangeSubscribeCommand().Cmd);
            routingLevel.AddCmd(new SetRequestLimitCommand().Cmd);
            routingLevel.AddCmd(new SetVerboseFilterCommand().Cmd);
        }

        /// <summary>
        /// The whole Routing level is nested under whatever level the host supplies.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel level) => level.AddCmd(routingLevel);
    }
}
