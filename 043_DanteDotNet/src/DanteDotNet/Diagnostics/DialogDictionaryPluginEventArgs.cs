/*
 * Implements a RENAME command that looks up an existing device, validates the new name, logs the
 * change through a trace source and then issues a rename request. The confirmation only reports
 * that the request was sent, not that the device accepted the new name.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using System.Diagnostics;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DialogDictionaryPluginEventArgs : Command
    {
        private const string NewNameArgName = "newName";

        public DialogDictionaryPluginEventArgs()
        {
        }

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("RenameDeviceCommand", SourceLevels.Information);

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "RENAME",
                    "Renames a device.",
                    Execute,
                    CommonDiagnostics.MandatoryDeviceNameArg,
                    new MandatoryArgument(NewNameArgName, "New name to apply to the device."));
            }
        }

        private void Execute(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null) return;

            if (!args.GetValueForArgument(NewNameArgName, out string newName)) return;

            // Names that are null, empty or made only of whitespace, such as "   ", are rejected
            // before anything is traced or requested.
            if (string.IsNullOrWhiteSpace(newName))
            {
                Console.WriteLine("Error: invalid name.");
                return;
            }

            // The old name is captured before RequestRename so the trace and console messages show
            // the name as it was before the request.
            var oldName = device.Names.Name;

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Changing name of Dante device \"{0}\" to \"{1}\" via the command line.",
                oldName,
                newName);

            device.RequestRename(newName);

            Console.WriteLine(
                "Requested rename of \"{0}\" to \"{1}\".",
                oldName,
                newName);
        }
    }
}
