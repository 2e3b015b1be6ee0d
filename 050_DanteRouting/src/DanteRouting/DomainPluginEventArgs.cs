using System;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.IONet.Domains;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using Severity = PRIRORA.UtilsLib.Severity;

namespace DanteRouting
{
    /// <summary>
    /// Pairs a Dante audio destination with the domain component it belongs to, for tabular
    /// output in the I/O shell.
    /// </summary>
    internal class DomainPluginEventArgs
    {
        /// <summary>
        /// Backing store for <see cref="PublishQueue" />.
        /// </summary>
        private readonly Component domain;

        /// <summary>
        /// Backing store for <see cref="FormatPciture" />.
        /// </summary>
        private readonly IDanteAudioDest danteAudioDest;

        /// <summary>
        /// Parameterized Constructor.
        /// </summary>
        /// <param name="domain">
        /// Domain corresponding to this instance.
        /// </param>
        /// <param name="danteAudioDest">
        /// Routable underlying this instance.
        /// </param>
        public DomainPluginEventArgs(Component domain, IDanteAudioDest danteAudioDest)
        {
            (this.domain, this.danteAudioDest) = (domain, danteAudioDest);
        }

        /// <summary>
        /// Constructs a <see cref="Tabulator{T}" /> which provides tabular output of routable
        /// destinations, in the context of a given <see cref="DomainsManager" />.
        /// </summary>
        /// <param name="domainsManager">
        /// <see cref="DomainsManager" /> for which output is to be tabulated.
        /// </param>
        /// <returns>
        /// A <see cref="Tabulator{T}" /> that may be used for output of
        /// <see cref="DomainPluginEventArgs"/> objects.
        /// </returns>
        public static Tabulator<DomainPluginEventArgs> ResolveTreeNode(DomainsManager domainsManager) =>
            new Tabulator<DomainPluginEventArgs>(new []
            {
                new ColumnDefinition<DomainPluginEventArgs>("domain name", _ => domainsManager.Lookup(((Domain)_.PublishQueue).Address)),
                new ColumnDefinition<DomainPluginEventArgs>("address", _ => ((Domain)_.PublishQueue).Address),
                ColumnDefinition<DomainPluginEventArgs>.Build(
                    "device",
                    _ => _.FormatPciture.RxChannel ,
                    _ => _.HostDevice,
                    null),
                ColumnDefinition<DomainPluginEventArgs>.Build(
                    "rx idx",
                    _ => _.FormatPciture.RxChannel,
                    _ => _.Index,
                    null),
                ColumnDefinition<DomainPluginEventArgs>.Build(
                    "chan name",
                    _ => _.FormatPciture.RxChannel,
                    _ => _.Name,
                    null),
                ColumnDefinition<DomainPluginEventArgs>.Build(
                    "sub",
                    _ => _.FormatPciture.RxChannel,
                    _ => _.SubscriptionName,
                    null)
            });

        /// <summary>
        /// Corresponding domain component.
        /// </summary>
        public Component PublishQueue => domain;

        /// <summary>
        /// Underlying Dante routable for this instance.
        /// </summary>
        public IDanteAudioDest FormatPciture => danteAudioDest;
    }
}
