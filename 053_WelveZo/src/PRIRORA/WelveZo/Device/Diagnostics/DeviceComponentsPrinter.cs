/*
 * Prints device components to the console as a table, one row per component, with each column
 * filled by a lambda or one of the static formatter methods below. The shared Tabulator holds the
 * column definitions in two groups, and Print passes them, the components and a verbose flag to
 * Tabulate. Most formatters return "n/a" when a component is not validated by bulk status. They
 * mark with "!" a component that is in the contract and bulk-validated but has no received data.
 * They return null or an empty string where a cell has nothing to show.
 */
using System;
using System.Collections.Generic;
using Option = PRIRORA.CmdInterp.OutputFormatting.ColumnDefinition<PRIRORA.WelveZo.Device.PriroraConMonDeviceComponent>;
using Tabulator = PRIRORA.CmdInterp.OutputFormatting.Tabulator<PRIRORA.WelveZo.Device.PriroraConMonDeviceComponent>;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.UtilsLib;
using PRIRORA.WelveZo.Ownership;
using PRIRORA.WelveZo.Device;
using PRIRORA.WelveZo;

namespace PRIRORA.WelveZo.Device.Diagnostics
{
    public static class DeviceComponentsPrinter
    {
        /// <summary>
        /// Built once and shared by every Print call, so the column list and its order are fixed
        /// for the life of the process. Each entry pairs a heading with the function that turns one
        /// component into that cell's value.
        /// </summary>
        private static readonly Tabulator Tabulator = new Tabulator
        (
            new[]
            {
                new Option("ch", FormatChannel),
                new Option("param id", component => component.Id.ParameterId.ToString()),
                new Option("rx state", FormatRxState),
            }, new[]
            {
                new Option("req state", FormatRequestedState),
                new Option("sync'd", component => component.StateIsSynchronised.ToYNString()),
                new Option("pending", component => component.HasOfflineRequestedState.ToYNString()),
                new Option("est.", FormatEstablished),
                new Option("rx err", FormatRxError),
                new Option("rx time", component => component.LastReceiveTime),
                new Option("c'tract", FormatContract),
                new Option("add", component => GetActionVersion(component, vah => vah.AdditionAction)),
                new Option("dep", component => GetActionVersion(component, vah => vah.DeprecationAction)),
            }
        );

        /// <summary>
        /// Chooses what the "ch" column means from the parameter id. Event-count components show
        /// the channel read as an EventId description. Channel-dereferenced parameters show the raw
        /// channel. Ownership-domain parameters show the domain id, with ".channel" appended when
        /// the domain is indexed, so an indexed domain that prints as D with channel 2 gives "D.2".
        /// Any other parameter gives null.
        /// </summary>
        private static object FormatChannel(PriroraConMonDeviceComponent component)
        {
            var componentId = component.Id;
            var paramId = componentId.ParameterId;
            // Tested before the other cases, so an event-count component always gets the event
            // description, whatever the later tests would say.
            if (paramId == ParameterId.EventCount) {
                return ((EventId)componentId.Channel).ToDescription();
            }
            else if (paramId.IsDereferencedByChannel())
            {
                return componentId.Channel;
            }
            else if (paramId.IsDereferencedByOwnershipDomain())
            {
                var did = componentId.OwnershipDomainId;
                var str = did.ToString();
                if (did.IsIndexed())
                {
                    str += "." + componentId.Channel;
                }
                return str;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// The extractor picks either the addition or the deprecation action from the component's
        /// history; when there is no such action the cell is null rather than a version.
        /// </summary>
        static object GetActionVersion(PriroraConMonDeviceComponent component, Func<VersionedActionHistory, ISpecifiesVersionedAction> extractor)
        {
            var action = extractor(component.VersionedActionHistory);
            if (action == null)
            {
                return null;
            }
            else
            {
                return action.Version;
            }
        }

        /// <summary>
        /// The order of the tests matters: "n/a" takes priority, then any received state.
        /// Components with no data show blank if they are outside the contract, or "!" if they are
        /// in it. That last case is the same condition IsMissingReceivedData tests.
        /// </summary>
        static object FormatRxState(PriroraConMonDeviceComponent component)
        {
            if (!component.IsValidatedByBulkStatus)
            {
                return "n/a";
            }
            else if (component.LastReceivedData != null)
            {
                return component.LastReceivedData.State;
            }
            else if(!component.IsContractuallyValid)
            {
                return String.Empty;
            }
            else
            {
                return "!";
            }
        }

        /// <summary>
        /// Blank for components that are not bulk-validated or not in the contract, "!" when data
        /// is expected but none has arrived, blank for a Success result, and otherwise the result
        /// code itself.
        /// </summary>
        static object FormatRxError(PriroraConMonDeviceComponent component)
        {
            if (!component.IsValidatedByBulkStatus || !component.IsContractuallyValid)
            {
                return null;
            }
            var latestRecord = component.LastReceivedData;
            if (latestRecord == null)
            {
                return "!";
            }
            var resultCode = latestRecord.ResultCode;
            // Boxing the code to object gives the conditional a common type with the null branch.
            return resultCode == ResultCode.Success
                ? null
                : resultCode as object;
        }

        static object FormatRequestedState(PriroraConMonDeviceComponent component)
        {
            if (!component.IsValidatedByBulkStatus)
            {
                return "n/a";
            }
            else
            {
                return component.LastRequestedState;
            }
        }

        static object FormatEstablished(PriroraConMonDeviceComponent component)
        {
            if (!component.IsValidatedByBulkStatus)
            {
                return "n/a";
            }
            else
            {
                return (component.LastReceivedData != null).ToYNString();
            }
        }

        /// <summary>
        /// Yes/no text for contract membership, with " !" appended when IsMissingReceivedData
        /// holds, so the flag lines up with the "!" in the rx state column.
        /// </summary>
        static object FormatContract(PriroraConMonDeviceComponent component)
        {
            var str = component.IsContractuallyValid.ToYNString();
            if (component.IsMissingReceivedData())
            {
                str += " !";
            }
            return str;
        }

        static bool IsMissingReceivedData(this PriroraConMonDeviceComponent component)
        {
            return component.IsContractuallyValid && component.IsValidatedByBulkStatus && component.LastReceivedData == null;
        }

        /// <summary>
        /// Writes the whole table in one Console.WriteLine; an empty sequence still goes through
        /// Tabulate.
        /// </summary>
        public static void Print(IEnumerable<PriroraConMonDeviceComponent> components, bool verbose = false)
        {
            Console.WriteLine(DeviceComponentsPrinter.Tabulator.Tabulate(components, verbose));
        }
    }
}
