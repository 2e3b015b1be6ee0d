/*
 * Implements the ROUTables console command, which resolves a domain name and lists the signal
 * components nested in that domain. Each source or destination component is paired with the Dante
 * routable registered at its address, and the pairs are printed as tables. Components with no
 * Dante routable are left out. The -s and -d switches choose which tables to print, and with
 * neither switch both are printed.
 */
using System;
using System.Linq;
using System.ComponentModel.Composition;
using System.Runtime.CompilerServices;
using PRIRORA.CmdInterp;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.Diagnostics;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using RoutingAssignerArgs = PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.IONet.CoreComponents;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
namespace DanteRouting;

/// <summary>
/// Describes relations between I/O Net domains and the Dante routables contained by them.
/// </summary>
[Export(typeof(ICommand))]
internal sealed class DanteDisplayRegistryCommand : ICommand
{
    private const string DomainNameArg = "domainName";
    private const string SourcesArg = "sources";
    private const string DestsArg = "dests";
    private readonly DomainsManager domainsManager;
    private readonly Tabulator<DanteSourceDomainRelation> sourceTabulator;
    private readonly Tabulator<DanteDestDomainRelation> destTabulator;
    /// <summary>
    /// Captured once per instance, so every lookup by this command uses the same registry object.
    /// </summary>
    private readonly DanteIoRegistry registry = DanteIoRegistry.Instance;

    /// <summary>
    /// CoreComponentsImporter.DomainsManager must already be set when this runs, because both
    /// tabulators capture it for their "domain name" column.
    /// </summary>
    private DanteDisplayRegistryCommand()
    {
        domainsManager = CoreComponentsImporter.DomainsManager;
        sourceTabulator = DanteSourceDomainRelation.CreateTabulator(domainsManager);
        destTabulator = DanteDestDomainRelation.CreateTabulator(domainsManager);
    }

    /// <summary>
    /// Gets the <see cref="CmdBase"/> that references this <see cref="ICommand"/>.
    /// </summary>
    public CmdBase Cmd => new Cmd("ROUTables", "Queries associations between Dante routables and I/O Net domains.", OnCommand,
        new MandatoryArgument(DomainNameArg, "I/O Net domain within which to display associated Dante routables."),
        new SwitchArgument('s', SourcesArg, "Show source(s)"),
        new SwitchArgument('d', DestsArg, "Show destination(s)")
    );

    /// <summary>
    /// The switches are read first, but nothing is printed if the mandatory domain name has no
    /// value.
    /// </summary>
    private void OnCommand(UserArgumentValues args)
    {
        var sources = args.ArgumentIsPresent(SourcesArg);
        var dests = args.ArgumentIsPresent(DestsArg);

        if (!args.GetValueForArgument(DomainNameArg, out string domainName)) return;

        var domain = domainsManager.Resolve(domainName);

        // A fully masked result is treated as a failed resolution, and nothing else is printed.
        if (domain.IsFullyMasked)
        {
            System.Console.WriteLine("Error: could not resolve domain name \"{0}\"", domainName);
            return;
        }

        // With -s alone only sources are shown, and with -d alone only dests. With both switches
        // or neither, both tables are shown, sources first.
        if (sources || (!sources && !dests))
        {
            ShowSources(domain);
        }

        if (dests || (!dests && !sources))
        {
            ShowDests(domain);
        }
    }

    private void ShowSources(Address domainAddress)
    {
        // Keeps nested Component entries whose address is a source and pairs each with the
        // registry entry at the same address. Pairs whose lookup gave null are dropped, so
        // non-Dante sources never reach the table.
        var instances = domainsManager.GetNestedDomains(domainAddress, RoutingAssignerArgs.IoStyle.Signal)
                                      .OfType<Component>()
                                      .Where(component => component.Address.IsSource)
                                      .Select(CreateSourceRelation)
                                      .Where(relation => relation.DanteSource != null)
                                      .ToArray();

        // The message names the domain through Lookup on its address, rather than using the name
        // the user typed.
        if (instances.Length == 0)
        {
            System.Console.WriteLine("No Dante sources found within {0}.", domainsManager.Lookup(domainAddress));
            return;
        }

        System.Console.WriteLine("Found {0} sources:", instances.Length);
        System.Console.WriteLine(sourceTabulator.Tabulate(instances));
    }

    private void ShowDests(Address domainAddress)
    {
        // Mirrors ShowSources, but filters on IsDestination and looks addresses up in
        // registry.Dests.
        var instances = domainsManager.GetNestedDomains(domainAddress, RoutingAssignerArgs.IoStyle.Signal)
                                      .OfType<Component>()
                                      .Where(component => component.Address.IsDestination)
                                      .Select(CreateDestRelation)
                                      .Where(relation => relation.DanteDest != null)
                                      .ToArray();

        if (instances.Length == 0)
        {
            System.Console.WriteLine("No Dante dests found within {0}.", domainsManager.Lookup(domainAddress));
            return;
        }

        System.Console.WriteLine("Found {0} dests:", instances.Length);
        System.Console.WriteLine(destTabulator.Tabulate(instances));
    }

    private DanteSourceDomainRelation CreateSourceRelation(Component component)
    {
        // The relation may hold a null source; ShowSources removes such relations before
        // tabulating.
        return new DanteSourceDomainRelation(component, registry.Sources.GetByAddress(component.Address));
    }

    private DanteDestDomainRelation CreateDestRelation(Component component)
    {
        return new DanteDestDomainRelation(component, registry.Dests.GetByAddress(component.Address));
    }
}
