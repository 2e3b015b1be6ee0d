/*
 * Implements the SYSTEMRESET console command: it resolves the named device, parses the mode
 * argument into SystemResetMode, traces a warning and requests the reset. A missing device or an
 * unparsable mode ends the callback before anything is sent.
 */
namespace DanteDotNet.Diagnostics {
    using System;
    using System.Diagnostics;

    using DanteFacade.ConMon;

    using PRIRORA.CmdInterp;
    using PRIRORA.DanteDotNet.Diagnostics;
    using PRIRORA.DanteDotNet.Diagnostics.Routing;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    internal sealed class DeviceSystemResetCommand : Command
    {
        private static readonly SeverityTraceSource traceSource = new SeverityTraceSource("DeviceSystemResetCommand", SourceLevels.Information);

        /// <summary>
        /// The help text is built once from every SystemResetMode name.
        /// </summary>
        private static readonly Argument modeArgument = new MandatoryArgument("mode", "System reset mode to undertake; options are: {0}.", Enum.GetNames(typeof(SystemResetMode)).AsString(false, false, ", "));

        public override Cmd Cmd => new Cmd("SYSTEMRESET", "Sends a system reset command to a device.", CmdCallback, CommonDiagnostics.MandatoryDeviceNameArg, modeArgument);

        private void CmdCallback(UserArgumentValues args)
        {
            var device = GetExistingDeviceFromArg(args);

            if (device == null) return;

            // A parse failure returns here, so no trace is written and no reset is requested.
            if (!args.GetEnumValueForArgument(modeArgument.Name, out SystemResetMode mode)) return;

            // The Warning level sits above the source's Information threshold, so each reset
            // request is recorded.
            traceSource.TraceEvent(TraceEventType.Warning, 0, "Sending system reset command to {0} with mode {1}.", device, mode);
            device.RequestSystemReset(mode, "CmdCallback");
        }
    }
}
