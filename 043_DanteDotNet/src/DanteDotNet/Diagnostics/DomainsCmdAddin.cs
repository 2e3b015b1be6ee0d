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
    internal sealed class DomainsCmdAddin : ICommand
    {
        private readonly CmdLevel domainsLevel;

        public DomainsCmdAddin()
        {
            // The level and its commands are built once per instance; a domain command not added
            // here cannot be reached from the console.
            domainsLevel = new CmdLevel("Domains", "Domains commands");
            domainsLevel.AddCmd(new DisconnectCommand().Cmd);
            domainsLevel.AddCmd(new DomainDataCommand().Cmd);
            domainsLevel.AddCmd(new GetAddressCommand().Cmd);
            domainsLevel.AddCmd(new GetCurrentDomainInfoCommand().Cmd);
            domainsLevel.AddCmd(new InitiateConnectionCommand().Cmd);
            domainsLevel.AddCmd(new QueryWritePermissionCommand().Cmd);
            domainsLevel.AddCmd(new SetCurrentDomainCommand().Cmd);
            domainsLevel.AddCmd(new SetManualDdmCommand().Cmd);
            domainsLevel.AddCmd(new StartDiscoveryCommand().Cmd);
            domainsLevel.AddCmd(new StateCommand().Cmd);
            domainsLevel.AddCmd(new StopDiscoveryCommand().Cmd);
        }

        public void AddToLevel(CmdLevel level)
        {
            level.AddCmd(domainsLevel);
        }
    }
}
