/*
 * Builds a Domains command level once, at construction, and attaches it beneath a parent level
 * when AddToLevel is called. It is exported as ICommand through MEF, so a composition container
 * can discover and create it.
 */
using System.ComponentModel.Composition;
using PRIRORA.CmdInterp;
using PRIRORA.DanteDotNet.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    /// <summary>
    /// Class which represents all commands related to Dante Domain management.
    /// </summary>
    [Export(typeof(ICommand))]
    internal sealed class DomainsCommands : ICommand
    {
        private readonly CmdLevel _domainsLevel;

        public DomainsCommands()
        {
            // Each type listed below is instantiated only to take its Cmd; the instance itself is
            // not kept.
            _domainsLevel = new CmdLevel("Domains", "Domains commands");
            _domainsLevel.AddCmd(new FileOptionsPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new ResourceManagerPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new ToolboxInvokerPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new AspectFactoryPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new StoreEditorPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new DomainEditorPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new EmulatorInvokerPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new ResourceServicePluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new DockingPaneAttributePluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new FormDictionaryPluginEventArgs().Cmd);
            _domainsLevel.AddCmd(new SolutionTypePluginEventArgs().Cmd);
        }

        public void AddToLevel(CmdLevel level)
        {
            // Adds the whole Domains level as one nested entry, so its commands sit under it
            // rather than directly in the parent level.
            level.AddCmd(_domainsLevel);
        }
    }
}
