/*
 * Defines the LOCKDOWN console command and dispatches its parsed arguments. The command's action
 * resolves the optional domain argument through the NetManager. It hands the resulting address to
 * LockdownCommandHandler for add, remove or toggle, or to a ReferenceSitePaneEditor when no switch
 * is given. With no domain argument at all, it calls the reporter's ExtractDrive without resolving
 * anything.
 */
using CmdInterp = PRIRORA.CmdInterp;
using IONet = PRIRORA.IONet;
using UtilsLib = PRIRORA.UtilsLib;

namespace ConsoleRouting
{
    /// <summary>
    /// Builds the LOCKDOWN command and performs its behaviour.
    /// </summary>
    internal sealed class LockdownCommandProvider
    {
        /// <summary>
        /// These names are shared by the argument definitions in LockdownCommand and the lookups in
        /// ExecuteLockdownCommand, so both places must use the same strings.
        /// </summary>
        private const string DomainArgName = "domain";
        private const string AddSwitchName = "add";
        private const string RemoveSwitchName = "remove";
        private const string ToggleSwitchName = "toggle";

        private readonly IONet.NetManager netManager;

        private readonly LockdownCommandHandler lockdownHandler;

        private readonly ReferenceSitePaneEditor lockdownReporter;

        public LockdownCommandProvider(IONet.NetManager netManager)
        {
            this.netManager = netManager;
            lockdownHandler = new LockdownCommandHandler(netManager);
            lockdownReporter = new ReferenceSitePaneEditor(netManager);
        }

        /// <summary>
        /// A new Cmd is built on each read, with ExecuteLockdownCommand bound as its action. The
        /// domain argument is optional, and each of the three switches has a one-letter form and a
        /// long form.
        /// </summary>
        public CmdInterp.CmdBase LockdownCommand
        {
            get
            {
                return new CmdInterp.Cmd(
                    "LOCKDOWN",
                    "Puts domains under routing lockdown " +
                     "(NB: other causes of lockdown may apply).",
                    ExecuteLockdownCommand,
                    new CmdInterp.OptionalArgument(DomainArgName,
                        "Identifies the domain to be queried or manipulated."),
                    new CmdInterp.SwitchArgument('a', AddSwitchName,
                        "Adds the specified domain to lockdown."),
                    new CmdInterp.SwitchArgument('r', RemoveSwitchName,
                        "Removes the specified domain from lockdown."),
                    new CmdInterp.SwitchArgument('t', ToggleSwitchName,
                        "Toggles the lockdown status of the " +
                         "specified domain.")
                    );
            }
        }

        /// <summary>
        /// Performs the behaviour of the 'LOCKDOWN' command.
        /// </summary>
        private void ExecuteLockdownCommand(CmdInterp.UserArgumentValues args)
        {
            string domainAddress;

            // With no domain given, the reporter's ExtractDrive runs and any switches are ignored.
            if (!args.GetValueForArgument(DomainArgName, out domainAddress))
            {
                lockdownReporter.ExtractDrive();
                return;
            }

            IONet.Address query = netManager.Domains.Resolve(domainAddress);
            // A FullyMasked result is treated as a failed resolve and reported. This check also
            // keeps such an address away from the handler, whose methods assert against it.
            if (query == IONet.Address.FullyMasked)
            {
                System.Console.WriteLine(
                    "Failed to resolve \"" + domainAddress +
                     "\" to a valid domain.");
                return;
            }

            // Switches are tested in a fixed order and only the first one present acts. For
            // example, with both -a and -r the domain is only added. With no switch,
            // DeployDeployment is called on the resolved address.
            if (args.ArgumentIsPresent(AddSwitchName))
                lockdownHandler.AddToLockdown(query);
            else if (args.ArgumentIsPresent(RemoveSwitchName))
                lockdownHandler.RemoveFromLockdown(query);
            else if (args.ArgumentIsPresent(ToggleSwitchName))
                lockdownHandler.ToggleLockdown(query);
            else
                lockdownReporter.DeployDeployment(query);
        }
    }
}
