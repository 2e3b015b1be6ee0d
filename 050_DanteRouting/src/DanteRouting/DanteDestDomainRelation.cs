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
namespace DanteRouting;

/// <summary>
/// Describes the relationship between a Dante audio destination and an I/O Net Domain.
/// </summary>
internal class DanteDestDomainRelation
{
    /// <summary>
    /// The I/O Net component whose address matches the destination in the Dante registry.
    /// </summary>
    private readonly Component component;
    private readonly IDanteAudioDest dest;

    /// <summary>
    /// Initializes a new instance of the <see cref="DanteDestDomainRelation" /> class.
    /// </summary>
    public DanteDestDomainRelation(Component component, IDanteAudioDest dest)
    {
        // Neither argument is checked for null. ShowDests in the registry command drops a relation
        // whose destination is null before it is tabulated.
        this.component = component;
        this.dest = dest;
    }

    /// <summary>
    /// Creates an <see cref="Tabulator{T}" /> to tabulate the relationship between Dante audio
    /// destinations and I/O Net Domains.
    /// </summary>
    public static Tabulator<DanteDestDomainRelation> CreateTabulator(DomainsManager domainsManager)
    {
        // Column order here is the order shown in the table. The domain name and address come from
        // the I/O Net component, and the other four columns read the receive channel of the Dante
        // destination.
        return new Tabulator<DanteDestDomainRelation>(
            new ColumnDefinition<DanteDestDomainRelation>("domain name", q => domainsManager.Lookup(q.DomainComponent.Address)),
            new ColumnDefinition<DanteDestDomainRelation>("address", q => q.DomainComponent.Address),
            ColumnDefinition<DanteDestDomainRelation>
                .Build<RxChannel>("device", q => q.DanteDest.RxChannel, v => v.HostDevice),
            ColumnDefinition<DanteDestDomainRelation>
                .Build<RxChannel>("rx idx", q => q.DanteDest.RxChannel, v => v.Index),
            ColumnDefinition<DanteDestDomainRelation>
                .Build<RxChannel>("chan name", q => q.DanteDest.RxChannel, v => v.Name),
            ColumnDefinition<DanteDestDomainRelation>
                .Build<RxChannel>("sub", q => q.DanteDest.RxChannel, v => v.SubscriptionName)
        );
    }

    /// <summary>
    /// Gets an <see cref="Domain" /> that references a Dante audio destination.
    /// </summary>
    public Component DomainComponent => component;

    /// <summary>
    /// Gets a Dante audio destination that an <see cref="Domain" /> refers to.
    /// </summary>
    public IDanteAudioDest DanteDest => dest;
}
