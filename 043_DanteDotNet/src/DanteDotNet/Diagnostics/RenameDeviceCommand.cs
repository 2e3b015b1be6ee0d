/*
 * Handles a RENAME console command that takes a device name and a new name, resolves the device,
 * and asks it to rename itself after checking the new name. It logs the change as an information
 * trace event and echoes it to the console.
 */
namespace DanteDotNet.Diagnostics {
    using System;
    using System.Diagnostics;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;
    using PRIRORA.Severity;

    internal sealed class RenameDeviceCommand : Command
    {
        private const string nameHeader = "newName";

        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("RenameDeviceCommand", SourceLevels.Information);

        /// <summary>
        /// Both arguments are mandatory. The second one is read back in the callback under the key
        /// held in nameHeader.
        /// </summary>
        public override Cmd Cmd => new Cmd("RENAME", "Renames a device.", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg, new MandatoryArgument(nameHeader, "New name to apply to the device."));

        private void CmdCallback(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);

            // When no device is resolved, the command ends here without further output.
            if (device == null) return;

            if (!args.GetValueForArgument(nameHeader, out string newName)) return;

            // A name that is empty or only whitespace is rejected before any trace or rename
            // request.
            if (string.IsNullOrWhiteSpace(newName))
            {
                Console.WriteLine("Error: invalid name.");
                return;
            }

            // The old name is captured before the request so the log and console message can show
            // both names.
            var oldName = device.Names.Name;

            traceSource.TraceEvent(TraceEventType.Information, 0, "Changing name of Dante device \"{0}\" to \"{1}\" via the command line.", oldName, newName);

            device.RequestRename(newName);
            Console.WriteLine("Requested rename of \"{0}\" to \"{1}\".", oldName, newName);
        }
    }
}
