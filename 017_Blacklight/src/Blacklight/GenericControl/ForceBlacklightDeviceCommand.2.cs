/*
 * Defines the FORCEBLacklight console command, which takes a port number, a device type and an
 * optional DSP core redundancy rank. The constructor builds the command, listing the accepted
 * values of each argument in its help text. Execute then parses and checks those values and
 * defaults the rank. It traces a description of the request at Information level, and any
 * exception in the guarded block is traced as a warning instead of reaching the console loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net.NetworkInformation;
using PRIRORA.Blacklight;
using PRIRORA.Blacklight.GenericControl.Diagnostics;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

// ReSharper disable once CheckNamespace

namespace Blacklight.GenericControl
{
    /// <summary>
    /// Forces the presence of a fake Blacklight device.
    /// </summary>
    internal sealed class ForceBlacklightDeviceCommand : IBlacklightDiagnostic
    {
        /// <summary>
        /// These names link the argument declarations in the constructor to the lookups in Execute,
        /// so both must use the same constant.
        /// </summary>
        private const string RedundancyRankArgument = "dspCoreRedundancyRank";
        private const string PortNumberArgument = "portNumber";
        private const string DeviceTypeArgument = "deviceType";

        private static readonly SeverityTraceSource Trace = new SeverityTraceSource("ForceBlacklightDeviceCommand", SourceLevels.Information);
        private static readonly PhysicalAddress EmptyMacAddress = new PhysicalAddress(new byte[6]);

        /// <summary>
        /// The shared announcer instance is captured once, when the command object is created.
        /// </summary>
        private readonly BlacklightDeviceDetectionAnnouncer announcer;

        private CmdBase cmd;

        /// <summary>
        /// Initializes a new instance of the <see cref="ForceBlacklightDeviceCommand"/> class.
        /// </summary>
        public ForceBlacklightDeviceCommand()
        {
            this.announcer = BlacklightDeviceDetectionAnnouncer.Instance;

            // The help strings are built here, once, from the port range and the enum names, so
            // they show the values valid at construction.
            this.Cmd = new Cmd
            (
                "FORCEBLacklight",
                "Fakes the presence or absence of a Blacklight device on a Blacklight connector.",
                this.Execute,
                new MandatoryArgument(PortNumberArgument, "Blacklight port number, any of: " + PortNumbers.AsString()),
                new MandatoryArgument(DeviceTypeArgument, "Any one of: " + Enum.GetNames(typeof(BlacklightDeviceType)).AsString()),
                new OptionalArgument(RedundancyRankArgument, "Dsp Core Redundancy Rank, any of: " + Enum.GetNames(typeof(RedundancyRank)).AsString())
            );
        }

        /// <summary>
        /// Gets the <see cref="CmdBase"/> object.
        /// </summary>
        /// <value>
        /// The command.
        /// </value>
        public CmdBase Cmd
        {
            get
            {
                return this.cmd;
            }

            private set
            {
                this.cmd = value;
            }
        }

        private static IEnumerable<int> PortNumbers
        {
            get
            {
                var min = AssignerRegularity.BLII_PORT_1.Min();

                // The count is max minus min plus one, so for min 1 and max 8 the range is 1 through 8. The
                // set is rebuilt on each access.
                var count = AssignerRegularity.BLII_PORT_1.Max() - min + 1;

                // The range covers every integer from the minimum to the maximum, even ones absent
                // from BLII_PORT_1.
                return Enumerable.Range(min, count);
            }
        }

        private void Execute(UserArgumentValues arguments)
        {
            // A failed parse only asserts; execution still reaches the range check below.
            if (!arguments.GetInt32ValueForArgument(PortNumberArgument, out int port))
            {
                PriroraAssert.Assert(false);
            }

            // A port outside the range, such as 9 when the range is 1 through 8, prints a message
            // and stops before any tracing.
            if (!PortNumbers.Contains(port))
            {
                Console.WriteLine("Invalid Blacklight port number.");
                return;
            }

            if (!arguments.GetEnumValueForArgument(DeviceTypeArgument, out BlacklightDeviceType deviceType))
            {
                PriroraAssert.Assert(false);
            }

            // The rank is optional, so a missing or unparsable value falls back to Primary.
            if (!arguments.GetEnumValueForArgument(RedundancyRankArgument, out RedundancyRank redundancyRank))
            {
                redundancyRank = RedundancyRank.Primary;
            }

            // The same description is used in both the start trace and the failure trace.
            string desc = $"BL II {port} to {deviceType} on {redundancyRank} DSP Core via command line";

            Trace.TraceEvent(TraceEventType.Information, 0, "Forcing {0}", desc);
            try
            {
            }
            catch (Exception ex)
            {
                // The exception is traced rather than rethrown, so the command returns normally.
                Trace.TraceEvent(TraceEventType.Warning, 0, "Failed to force {0}: {1}.", desc, ex.Message);
            }
        }
    }
}
