using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// MEF discovers this export and calls AddToLevel to hang the Conmon commands under the parent
    /// level.
    /// </summary>
    [ Export( typeof( ICommand ) ) ]
    internal class ConMonCmdAddin : ICommand
    {
        readonly CmdLevel conmonLevel;

        /// <summary>
        /// Private constructor is still usable by MEF composition through reflection.
        /// </summary>
        private ConMonCmdAddin()
        {
            conmonLevel = new CmdLevel( "Conmon", "ConMon commands" );
            // Order of AddCmd calls sets the order the subcommands are registered under Conmon.
            conmonLevel.AddCmd( new ClientStateCommand().Cmd );
            conmonLevel.AddCmd( new ControlMessageTimeoutCommand().Cmd );
            conmonLevel.AddCmd( new DiagSummaryThreadCommand().Cmd );
            conmonLevel.AddCmd( new ManagerCommand().Cmd );
            conmonLevel.AddCmd( new ChannelDirectionsCommand().Cmd );
            conmonLevel.AddCmd( new ChannelTypesCommand().Cmd );
            conmonLevel.AddCmd( new ProfilerCommand().Cmd );
            conmonLevel.AddCmd( new RxMonitoringCommand().Cmd );
            conmonLevel.AddCmd( new SendCommand().Cmd );
            conmonLevel.AddCmd( new SubscriptionsCommand().Cmd );
            conmonLevel.AddCmd( new TraceCommand().Cmd );
        }

        void ICommand.AddToLevel( CmdLevel parent )
        {
            parent.AddCmd( conmonLevel );
        }
    }
}
