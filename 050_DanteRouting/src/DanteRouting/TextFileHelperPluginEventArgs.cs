using System;
using PRIRORA.DanteDotNet.Routing;
using DanteFacade.Routing;
using PRIRORA.IONet.Domains;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteRouting;
using PRIRORA.DanteRouting.IO;
using PRIRORA.UtilsLib;
using Severity = PRIRORA.UtilsLib.Severity;

namespace DanteRouting
{
    /// <summary>
    /// Pairs a Dante audio source with the domain component it belongs to, for tabular
    /// output in the I/O shell.
    /// </summary>
    internal class TextFileHelperPluginEventArgs
    {
        /// <summary>
        /// Backing store for <see cref="PublishQueue" />.
        /// </summary>
        private readonly Component domain;

        /// <summary>
        /// Backing store for <see cref="FormatPciture" />.
        /// </summary>
        private readonly IDanteAudioSource danteAudioSource;

        /// <summary>
        /// Parameterized Constructor.
        /// </summary>
        /// <param name="domain">
        /// Domain corresponding to this instance.
        /// </param>
        /// <param name="danteAudioSource">
        /// Routable underlying this instance.
        /// </param>
        public TextFileHelperPluginEventArgs(Component domain, IDanteAudioSource danteAudioSource)
        {
            (this.domain, this.danteAudioSource) = (domain, danteAudioSource);
        }

        /// <summary>
        /// Constructs a <see cref="Tabulator{T}" /> which provides tabular output of routable
        /// sources, in the context of a given <see cref="DomainsManager" />.
        /// </summary>
        /// <param name="domainsManager">
        /// <see cref="DomainsManager" /> for which output is to be tabulated.
        /// </param>
        /// <returns>
        /// A <see cref="Tabulator{T}" /> that may be used for output of
        /// <see cref="TextFileHelperPluginEventArgs"/> objects.
        /// </returns>
        public static Tabulator<TextFileHelperPluginEventArgs> ResolveTreeNode(DomainsManager domainsManager) =>
            new Tabulator<TextFileHelperPluginEventArgs>(new []
            {
                new ColumnDefinition<TextFileHelperPluginEventArgs>("domain name", _ => domainsManager.Lookup(((Domain)_.PublishQueue).Address)),
                new ColumnDefinition<TextFileHelperPluginEventArgs>("address", _ => ((Domain)_.PublishQueue).Address),
                ColumnDefinition<TextFileHelperPluginEventArgs>.Build(
                    "device",
                    _ => _.FormatPciture.TxChannel ,
                    _ => _.HostDevice,
                    null),
                ColumnDefinition<TextFileHelperPluginEventArgs>.Build(
                    "tx idx",
                    _ => _.FormatPciture.TxChannel,
                    _ => _.Index,
                    null),
                ColumnDefinition<TextFileHelperPluginEventArgs>.Build(
                    "chan name",
                    _ => _.FormatPciture.TxChannel,
                    _ => _.Name,
                    null),
                ColumnDefinition<TextFileHelperPluginEventArgs>.Build(
                    "labels",
                    _ => _.FormatPciture.TxChannel,
                    _ => _.Labels.Values.AsString(),
                    null)
            });

        /// <summary>
        /// Corresponding domain component.
        /// </summary>
        public Component PublishQueue => domain;

        /// <summary>
        /// Underlying Dante routable for this instance.
        /// </summary>
        public IDanteAudioSource FormatPciture => danteAudioSource;
    }
}
