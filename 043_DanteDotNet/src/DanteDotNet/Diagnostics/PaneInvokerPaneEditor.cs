namespace DanteDotNet.Diagnostics {
    using System.ComponentModel.Composition;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;

    /// <summary>
    /// Exported through MEF so the command interpreter discovers the Routing level without a direct
    /// reference.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class PaneInvokerPaneEditor : ICommand
    {
        private readonly CmdLevel routingLevel;

        public PaneInvokerPaneEditor()
        {
            // All routing commands are registered once here; a new command class must be added to
            // this list to be reachable.
            routingLevel = new CmdLevel("Routing", "Routing commands");
            routingLevel.AddCmd(new GroupAttributePaneEditor().Cmd);
            routingLevel.AddCmd(new NodeTablePaneEditor().Cmd);
            routingLevel.AddCmd(new EditorTablePaneEditor().Cmd);
            routingLevel.AddCmd(new DevicesCommand().Cmd);
            routingLevel.AddCmd(new AssistantQueuePaneEditor().Cmd);
            routingLevel.AddCmd(new NodePaneEditor().Cmd);
            routingLevel.AddCmd(new SolutionResolverPaneEditor().Cmd);
            routingLevel.AddCmd(new ConnectionLayoutPaneEditor().Cmd);
            routingLevel.AddCmd(new MenuConverterPaneEditor().Cmd);
            routingLevel.AddCmd(new DatabaseLayoutPaneEditor().Cmd);
            routingLevel.AddCmd(new NodeEditorPaneEditor().Cmd);
            routingLevel.AddCmd(new ViewConverterPaneEditor().Cmd);
            routingLevel.AddCmd(new FileTokenPaneEditor().Cmd);
            routingLevel.AddCmd(new DomainEditorPaneEditor().Cmd);
            routingLevel.AddCmd(new PaneTablePaneEditor().Cmd);
            routingLevel.AddCmd(new XmlFileListPaneEditor().Cmd);
            routingLevel.AddCmd(new ActionOptionsPaneEditor().Cmd);
            routingLevel.AddCmd(new CommandAttributePaneEditor().Cmd);
            routingLevel.AddCmd(new SymbolHelperPaneEditor().Cmd);
        }

        /// <summary>
        /// The whole Routing level is nested under whatever level the host supplies.
        /// </summary>
        void ICommand.AddToLevel(CmdLevel level) => level.AddCmd(routingLevel);
    }
}
