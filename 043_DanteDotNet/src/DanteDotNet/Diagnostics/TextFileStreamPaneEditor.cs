using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Domains;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Exported through MEF as an ICommand so the console discovers it and adds the "Domains" level
    /// with all domain commands.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class TextFileStreamPaneEditor : ICommand
    {
        private readonly CmdLevel domainsLevel;

        public TextFileStreamPaneEditor()
        {
            // The level and its commands are built once per instance; a domain command not added
            // here cannot be reached from the console.
            domainsLevel = new CmdLevel("Domains", "Domains commands");
            domainsLevel.AddCmd(new AddinFactoryPaneEditor().Cmd);
            domainsLevel.AddCmd(new PageTreePaneEditor().Cmd);
            domainsLevel.AddCmd(new PackageListPaneEditor().Cmd);
            domainsLevel.AddCmd(new PaneSetPaneEditor().Cmd);
            domainsLevel.AddCmd(new FileDictionaryPaneEditor().Cmd);
            domainsLevel.AddCmd(new NodeCollectionPaneEditor().Cmd);
            domainsLevel.AddCmd(new PageProviderPaneEditor().Cmd);
            domainsLevel.AddCmd(new CommandOptionsPaneEditor().Cmd);
            domainsLevel.AddCmd(new ControlManagerPaneEditor().Cmd);
            domainsLevel.AddCmd(new ContextTokenPaneEditor().Cmd);
            domainsLevel.AddCmd(new TemplateFactoryPaneEditor().Cmd);
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(domainsLevel);
        }
    }
}
