/*
 * Implements the SYSTEMRESET console command, which takes a device name and a reset mode. The
 * callback resolves the device, then parses the mode into SystemResetMode, logs a warning-level
 * trace and asks the device to reset. If either lookup fails, the callback returns and no reset is
 * sent.
 */
using System.Diagnostics;
using DanteFacade.ConMon;
using PRIRORA.CmdInterp;
using PRIRORA.UtilsLib;
using PRIRORA.DanteDotNet.Diagnostics;
using PRIRORA.DanteDotNet.Diagnostics.Routing;
using PRIRORA.Severity;
using PRIRORA.DanteDotNet.Routing;

namespace DanteDotNet.Diagnostics
{
    internal sealed class DeviceSystemResetCommand : Command
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("DeviceSystemResetCommand", System.Diagnostics.SourceLevels.Information);

        /// <summary>
        /// The help text lists every SystemResetMode name. It is built once, when the class is
        /// first initialized.
        /// </summary>
        private static readonly Argument argMode = new MandatoryArgument
        (
            "mode",
            "System reset mode to undertake; options are: {0}.",
            System.Enum.GetNames(typeof(SystemResetMode)).AsString(false, false, ", ")
        );

        public override Cmd Cmd
        {
            get
            {
                return new Cmd("SYSTEMRESET", "Sends a system reset command to a device.", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg, argMode);
            }
        }

        private void CmdCallback(UserArgumentValues userArgs)
        {
            RoutingDevice d = GetExistingDeviceFromArg(userArgs);
            // A null device ends the command before the mode is even parsed.
            if (d == null)
                return;

            SystemResetMode mode;
            // A mode text that does not parse to SystemResetMode stops the command, so nothing is
            // traced or sent.
            if (!userArgs.GetEnumValueForArgument<SystemResetMode>(argMode.Name, out mode))
                return;

            // Logged at Warning, above the source's Information level, so the reset request shows
            // up in the trace.
            trace.TraceEvent(TraceEventType.Warning, 0, "Sending system reset command to {0} with mode {1}.", d, mode);
            d.RequestSystemReset(mode, "CmdCallback");
        }
    }
}
