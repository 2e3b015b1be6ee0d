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
    internal class NodeSettingsPaneEditor : ICommand
    {
        readonly CmdLevel conmonLevel;

        /// <summary>
        /// Private constructor is still usable by MEF composition through reflection.
        /// </summary>
        private NodeSettingsPaneEditor()
        {
            conmonLevel = new CmdLevel( "Conmon", "ConMon commands" );
            // Order of AddCmd calls sets the order the subcommands are registered under Conmon.
            conmonLevel.AddCmd( new ToolbarSitePaneEditor().Cmd );
            conmonLevel.AddCmd( new ClientCollectionPaneEditor().Cmd );
            conmonLevel.AddCmd( new ImageManagerPaneEditor().Cmd );
            conmonLevel.AddCmd( new NetworkTypePaneEditor().Cmd );
            conmonLevel.AddCmd( new StoreScopePaneEditor().Cmd );
            conmonLevel.AddCmd( new PaneInfoPaneEditor().Cmd );
            conmonLevel.AddCmd( new PluginPaneEditor().Cmd );
            conmonLevel.AddCmd( new TemplateHelperPaneEditor().Cmd );
            conmonLevel.AddCmd( new ConditionTypePaneEditor().Cmd );
            conmonLevel.AddCmd( new PartitionTokenPaneEditor().Cmd );
            conmonLevel.AddCmd( new PartitionFactoryPaneEditor().Cmd );
        }

        void ICommand.AddToLevel( CmdLevel parent )
        {
            parent.AddCmd( conmonLevel );
        }
    }
}
