using System;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.DanteRouting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.UtilsLib;
using static PRIRORA.UtilsLib.EnumerableExtensions;
namespace DanteRouting;

/// <summary>
/// Describes the relationship between a Dante audio source and an I/O Net Domain.
/// </summary>
internal class DanteSourceDomainRelation
{
    /// <summary>
    /// The I/O Net component whose address matches the source in the Dante registry.
    /// </summary>
    private readonly Component component;
    private readonly IDanteAudioSource source;

    /// <summary>
    /// Initializes a new instance of the <see cref="DanteSourceDomainRelation" /> class.
    /// </summary>
    public DanteSourceDomainRelation(Component component, IDanteAudioSource source)
    {
        // Neither argument is checked for null. ShowSources in the registry command drops a
        // relation whose source is null before it is tabulated.
        this.component = component;
        this.source = source;
    }

    /// <summary>
    /// Creates an <see cref="Tabulator{T}" /> to tabulate the relationship between Dante audio sources
    /// and I/O Net Domains.
    /// </summary>
    public static Tabulator<DanteSourceDomainRelation> CreateTabulator(DomainsManager domainsManager)
    {
        // Same layout as the destination table, but with transmit channel columns. The last column
        // joins the channel's label values into one string in place of a subscription name.
        return new Tabulator<DanteSourceDomainRelation>(
            new ColumnDefinition<DanteSourceDomainRelation>("domain name", q => domainsManager.Lookup(q.DomainComponent.Address)),
            new ColumnDefinition<DanteSourceDomainRelation>("address", q => q.DomainComponent.Address),
            ColumnDefinition<DanteSourceDomainRelation>
                .Build<TxChannel>("device", q => q.DanteSource.TxChannel, v => v.HostDevice),
            ColumnDefinition<DanteSourceDomainRelation>
                .Build<TxChannel>("tx idx", q => q.DanteSource.TxChannel, v => v.Index),
            ColumnDefinition<DanteSourceDomainRelation>
                .Build<TxChannel>("chan name", q => q.DanteSource.TxChannel, v => v.Name),
            ColumnDefinition<DanteSourceDomainRelation>
                .Build<TxChannel>("labels", q => q.DanteSource.TxChannel, v => v.Labels.Values.AsString())
        );
    }

    /// <summary>
    /// Gets an I/O net <see cref="Domain" /> that references a Dante audio source.
    /// </summary>
    public Component DomainComponent => component;

    /// <summary>
    /// Gets a Dante audio source that an <see cref="Domain" /> refers to.
    /// </summary>
    public IDanteAudioSource DanteSource => source;
}
