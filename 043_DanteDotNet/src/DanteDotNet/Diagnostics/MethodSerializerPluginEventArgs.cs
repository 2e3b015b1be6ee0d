/*
 * Implements SetClockingStatusPreferredMaster, which finds an existing device, parses a boolean
 * preferred-master value, traces the attempt and asks the device's ClockingStatusHandler to apply
 * it. The handler returns a result directly, which is printed as Error or Success with its
 * description.
 */
using System;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using System.Diagnostics;
using PRIRORA.DanteDotNet.Routing;
using PRIRORA.UtilsLib;

namespace DanteDotNet.Diagnostics
{
    internal sealed class MethodSerializerPluginEventArgs : Command
    {
        public MethodSerializerPluginEventArgs()
        {
        }

        private static readonly SeverityTraceSource traceSource
            = new SeverityTraceSource("SetClockingStatusPreferredMasterCommand", SourceLevels.Information);

        /// <summary>
        /// The argument names double as lookup keys: preferredMasterArg.Name is used in Execute to
        /// read the value, so renaming either string changes what the user must type.
        /// </summary>
        private static readonly Argument deviceNameArg
            = new MandatoryArgument(
                "device name",
                "Exact name of the device whose clocking status preferred master is to be changed.");

        private static readonly Argument preferredMasterArg
            = new MandatoryArgument(
                "preferredMaster",
                "Preferred Master boolean state that the device is to switch to.");

        public override Cmd Cmd
        {
            get
            {
                return new Cmd(
                    "SetClockingStatusPreferredMaster",
                    "Sets the clocking status preferred master on a specified device.",
                    Execute,
                    deviceNameArg,
                    preferredMasterArg);
            }
        }

        private void Execute(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);
            if (device == null) return;

            // A missing or unparsable boolean ends the command without any output from this
            // method, and no trace or request is made.
            if (!args.GetBoolValueForArgument(preferredMasterArg.Name, out bool preferredMaster)) return;

            traceSource.TraceEvent(
                TraceEventType.Information,
                0,
                "Attempting to change the clocking status preferred master of {0} to {1} via the command line.",
                device,
                preferredMaster);

            // The result comes back from this call directly. IsError decides the Error or Success
            // prefix, and ToDescription supplies the text.
            ClockStatusChangeRequestResult result = device.ClockingStatusHandler.RequestClockingControlSetPreferredMaster(preferredMaster);

            Console.WriteLine("{0}: {1}", result.IsError() ? "Error" : "Success", result.ToDescription());
        }
    }
}
