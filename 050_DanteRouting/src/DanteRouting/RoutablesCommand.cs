/*
 * Provides a console command that lists the Dante sources and destinations inside a named I/O Net
 * domain. Execute reads the switches and the domain name, resolves the name to an address, and
 * then calls ShowSources, ShowDests or both. Each of those walks the components nested in the
 * domain and keeps those of its own direction. It pairs each component with the registry entry at
 * the same address, drops rows whose FormatPciture is null, and prints either a count with a table
 * or a not-found message. Both tabulators are built once, in the constructor, from the domains
 * manager.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using System.ComponentModel.Composition;
using System.Linq;
using IONet = PRIRORA.IONet;

namespace DanteRouting
{
    [Export(typeof(ICommand))]
    sealed class RoutablesCommand : ICommand
    {
        /// <summary>
        /// A new Cmd is built on each read, binding the name, the help text, the Execute handler
        /// and the three arguments declared by the ID constants below.
        /// </summary>
        public CmdBase Cmd { get { return new Cmd(
                    "ROUTables",
                    "Queries associations between Dante routables and I/O Net domains.",
                    Execute,
                    new MandatoryArgument(DomainNameArgumentID, "I/O Net domain within which to display associated Dante routables."),
                    new SwitchArgument('s', ShowSrcsArgumentID, "Show source(s)"),
                    new SwitchArgument('d', ShowDstsArgumentID, "Show destination(s)")); } }

        private const string DomainNameArgumentID = "domainName";
        private const string ShowSrcsArgumentID = "sources";
        private const string ShowDstsArgumentID = "dests";

        private readonly IONet.Domains.DomainsManager domainsManager;
        private readonly DanteIoRegistry registry = DanteIoRegistry.Instance;
        private readonly Tabulator<TextFileHelperPluginEventArgs> sourcesTabulator;
        private readonly Tabulator<DomainPluginEventArgs> destsTabulator;

        private RoutablesCommand()
        {
            // The domains manager must be assigned first, because both tabulators are resolved
            // from it on the next two lines.
            domainsManager = CoreComponentsImporter.DomainsManager;
            sourcesTabulator = TextFileHelperPluginEventArgs.ResolveTreeNode(domainsManager);
            destsTabulator = DomainPluginEventArgs.ResolveTreeNode(domainsManager);
        }

        private void Execute(UserArgumentValues arguments)
        {
            bool showSources = arguments.ArgumentIsPresent(ShowSrcsArgumentID);
            bool showDests = arguments.ArgumentIsPresent(ShowDstsArgumentID);

            string domainName;
            // If no domain name can be read, the command returns without printing anything.
            if (!arguments.GetValueForArgument(DomainNameArgumentID, out domainName))
                return;

            Address domain = domainsManager.Resolve(domainName);
            // A fully masked address is how a failed name resolution shows up here, so nothing
            // further is listed.
            if (domain.IsFullyMasked)
            {
                System.Console.WriteLine("Error: could not resolve domain name \"{0}\"", domainName);
                return;
            }

            // With neither switch, or with both, sources and dests are both shown; -s alone shows
            // only sources, and -d alone shows only dests.
            if (showSources || !showDests)
                ShowSources(domain);
            if (showDests || !showSources)
                ShowDests(domain);
        }

        private void ShowSources(Address domain)
        {
            // Rows whose registry lookup yields no FormatPciture are dropped, so components with
            // no Dante registration at their address are not counted.
            var rows = domainsManager.GetNestedDomains(domain, RoutingAssignerArgs.IoStyle.Unityped, Signals.None).
                OfType<IONet.Domains.Component>().
                Where(component => component.Address.IsSource).
                Select(CreateSourceRow).
                Where(row => row.FormatPciture != null).
                ToArray();

            if (rows.Length == 0)
                System.Console.WriteLine("No Dante sources found within {0}.", domainsManager.Lookup(domain));

            else
            {
                System.Console.WriteLine("Found {0} sources:", rows.Length);
                System.Console.WriteLine(sourcesTabulator.Tabulate(rows, false));
            }
        }

        private void ShowDests(Address domain)
        {
            var rows = domainsManager.GetNestedDomains(domain, RoutingAssignerArgs.IoStyle.Unityped, Signals.None).
                OfType<IONet.Domains.Component>().
                Where(component => component.Address.IsDestination).
                Select(CreateDestRow).
                Where(row => row.FormatPciture != null).
                ToArray();

            if (rows.Length == 0)
                System.Console.WriteLine("No Dante dests found within {0}.", domainsManager.Lookup(domain));

            else
            {
                System.Console.WriteLine("Found {0} dests:", rows.Length);
                System.Console.WriteLine(destsTabulator.Tabulate(rows, false));
            }
        }

        private TextFileHelperPluginEventArgs CreateSourceRow(IONet.Domains.Component component) =>
            new TextFileHelperPluginEventArgs(component, registry.Sources.GetByAddress(component.Address));

        /// <summary>
        /// Mirrors CreateSourceRow but looks in the dests side of the registry.
        /// </summary>
        private DomainPluginEventArgs CreateDestRow(IONet.Domains.Component component) =>
            new DomainPluginEventArgs(component, registry.Dests.GetByAddress(component.Address));
    }
}
