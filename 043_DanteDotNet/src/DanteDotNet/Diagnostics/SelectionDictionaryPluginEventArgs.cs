/*
 * Implements SetClockingStatusSyncExternal, which finds an existing device, parses a boolean
 * sync-external value, traces the attempt and asks the device's ClockingStatusHandler to apply it.
 * It then prints the returned result as Error or Success with its description.
 */
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class SelectionDictionaryPluginEventArgs : Command
    {
        public SelectionDictionaryPluginEventArgs()
        {
        }

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("SetClockingStatusSyncExternalCommand", SourceLevels.Information);

        private static readonly Argument deviceNameArg
            = new MandatoryArgument(
                "device name",
                "Exact name of the device whose clocking status sync external is to be changed.");

        /// <summary>
        /// syncExternalArg.Name, "syncExt", is the key Execute uses to read the value, so the
        /// registered name and the lookup stay tied through this field.
        /// </summary>
        private static readonly Argument syncExternalArg
            = new MandatoryArgument(
                "syncExt",
                "Sync External boolean state that the device is to switch to.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SetClockingStatusSyncExternal",
                    "Sets the clocking status sync external on a specified device.",
                    Execute,
                    deviceNameArg,
                    syncExternalArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null) return;

            // A missing or unparsable boolean returns without output, so no trace entry or request
            // is produced.
            if (!args.GetBoolValueForArgument(syncExternalArg.Name, out bool syncExternal)) return;

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the clocking status sync external of {0} to {1} via the command line.",
                device,
                syncExternal);

            // The trace comes first so the attempt is logged even if the handler reports an error.
            // IsError picks the printed prefix, and ToDescription supplies the detail.
            ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetSyncExternal(syncExternal);

            System.Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
