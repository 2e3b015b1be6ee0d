/*
 * Renders a console table of ConMon devices for diagnostics. One static Tabulator holds the column
 * definitions, and each column pulls a value from a device through a selector, sometimes via the
 * private formatting helpers below. Print passes the device sequence and the verbose flag to that
 * tabulator and writes the resulting text to standard output.
 */
using System;
using System.Collections;
using System.Collections.Generic;
namespace PRIRORA.WelveZo.Device.Diagnostics
{
    using CmdInterp.OutputFormatting;
    using WelveZo.Implementation;
    using UtilsLib;
    public static class DevicesPrinter
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by every Print call. The columns
        /// come in two groups: identity and validity first, then contract negotiation, composition,
        /// connection, buffering, error and context. The Build overloads take a selector for an
        /// intermediate object plus a formatter applied to it, so the protocol and contract columns
        /// both start from ReceivedContract.
        /// </summary>
        private static readonly Tabulator<PriroraConMonDevice> table =
            new Tabulator<PriroraConMonDevice>(
                new ColumnDefinition<PriroraConMonDevice>[]
                {
                    new ColumnDefinition<PriroraConMonDevice>("name", device => device.Name),
                    new ColumnDefinition<PriroraConMonDevice>("device id", device => device.DeviceId),
                    ColumnDefinition<PriroraConMonDevice>.Build<IValidatesState>(
                        "valid",
                        device => device.State,
                        FormatValidity,
                        null),
                },
                new ColumnDefinition<PriroraConMonDevice>[]
                {
                    new ColumnDefinition<PriroraConMonDevice>(
                        "agreement",
                        device => device.CommsContractNegotiator.AgreementStatus),
                    ColumnDefinition<PriroraConMonDevice>.Build(
                        "protocol",
                        device => device.CommsContractNegotiator.ReceivedContract,
                        contract => contract.ProtocolVersion,
                        null),
                    ColumnDefinition<PriroraConMonDevice>.Build(
                        "contract",
                        device => device.CommsContractNegotiator.ReceivedContract,
                        contract => contract.DeviceContractVersion,
                        null),
                    ColumnDefinition<PriroraConMonDevice>.Build(
                        "sup'ted contracts",
                        device => device.CommsContractNegotiator,
                        negotiator => negotiator.SupportedDeviceContractVersions.AsString(false, false, " ", null, null),
                        null),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "composition",
                        FormatComposition),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "online",
                        device => device.IsOnline.ToYNString()),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "o/setup",
                        device => device.AllowsOfflineChanges.ToYNString()),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "tx buff",
                        device => device.TxBuffer.IsBuffering.ToYNString()),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "err",
                        FormatError),
                    new ColumnDefinition<PriroraConMonDevice>(
                        "context",
                        device => device.Context),
                });
        /// <summary>
        /// While a validation is running the cell reads &lt;pending&gt;, instead of a yes/no from
        /// IsValid that the running validation may still change.
        /// </summary>
        private static object FormatValidity(IValidatesState state) => state.ValidationInProgress ? "<pending>" : state.IsValid.ToYNString();
        /// <summary>
        /// Joins the yes/no form of IsComposed with the validated contract version, and puts n/a in
        /// its place when that version is null; for example, a composed device with no validated
        /// version gives the yes form followed by n/a.
        /// </summary>
        private static object FormatComposition( PriroraConMonDevice device) => $"{device.ComponentLookup.IsComposed.ToYNString()} { device.ComponentLookup.ValidatedDeviceContractVersion?.ToString() ?? "n/a"}";
        /// <summary>
        /// Returns null for Result.None, so the err column gets no value unless a monitoring error
        /// is recorded; the cast to object gives both branches of the conditional the same type.
        /// </summary>
        private static object FormatError(PriroraConMonDevice device) => device.LastMonitoringError == Implementation.Operations.Result.None ? null : (object) device.LastMonitoringError;
        public static void Print(IEnumerable<PriroraConMonDevice> devices, bool verbose = false) => Console.WriteLine(table.Tabulate(devices, verbose));
    }
}
