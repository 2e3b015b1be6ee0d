/*
 * Defines a console diagnostic whose Cmd is built once in the constructor, with
 * ExecuteForceCommand as its handler and three named arguments. When the command runs, the handler
 * reads the port number and checks it against the valid Blacklight port range. It then reads the
 * device type and an optional DSP core redundancy rank, and traces an announcement through a
 * shared trace source.
 */
using PRIRORA.CmdInterp;

namespace Blacklight.GenericControl
{
    #region Using directives

    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Net.NetworkInformation;
    using PRIRORA.Blacklight;
    using PRIRORA.Blacklight.GenericControl.Diagnostics;
    using PRIRORA.NetworkTypes;
    using PRIRORA.NetworkTypes.IODevice;
    using PRIRORA.NetworkTypes.Redundancy;
    using PRIRORA.Severity;
    using PRIRORA.UtilsLib;

    #endregion

    /// <summary>
    /// Command to force a BlacklightDevice on to a BlacklightPort.
    /// </summary>
    [ExcludeFromCodeCoverage]
    internal sealed class ForceBlacklightDeviceCommand : IBlacklightDiagnostic
    {
        #region Private constants

        /// <summary>
        /// These argument names appear both in the Cmd definition and in the lookups in
        /// ExecuteForceCommand, so each pair must stay identical for the values to be found.
        /// </summary>
        private const string DspCoreRedundancyRankArgName = "dspCoreRedundancyRank";
        private const string PortNumberArgName = "portNumber";

        private const string DeviceTypeArgName = "deviceType";

        #endregion

        #region Private fields

        /// <summary>
        /// This source is static, so all instances share it; at the Information level it passes
        /// Information, Warning, Error and Critical events and drops Verbose ones.
        /// </summary>
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("ForceBlacklightDeviceCommand", SourceLevels.Information);

        private readonly BlacklightDeviceDetectionAnnouncer instance;
        private CmdBase cmd;
        private static readonly PhysicalAddress defaultPhysicalAddress = new PhysicalAddress(new byte[] { 0, 0, 0, 0, 0, 0 });

        #endregion
        #region Constructors

        public ForceBlacklightDeviceCommand()
        {
            instance = BlacklightDeviceDetectionAnnouncer.Instance;
            // The help texts are built once, here, from the port range and the enum names, so the
            // listed choices are those that exist when the command is created.
            Cmd = new Cmd("FORCEBLacklight", "Fakes the presence or absence of a Blacklight device on a Blacklight connector.", ExecuteForceCommand,
                          new MandatoryArgument(PortNumberArgName,
                              "Blacklight port number, any of: " + ValidRedundantBlacklightPortNumbers.AsString()),
                          new MandatoryArgument(DeviceTypeArgName,
                              "Any one of: " +

                              Enum.GetNames(typeof(BlacklightDeviceType)).AsString()),
                          new OptionalArgument(DspCoreRedundancyRankArgName,
                              "Dsp Core Redundancy Rank, any of: " +
                              Enum.GetNames(typeof(RedundancyRank)).AsString()));
        }

        #endregion

        #region IBlacklightDiagnostic implementation

        /// <summary>
        /// The console command as a Cmd instance.
        /// </summary>
        public CmdBase Cmd
        {
            get
            {
                return cmd;
            }
            // The setter is private, and only the constructor assigns the command.
            private set
            {
                cmd = value;
            }
        }

        #endregion
        #region Private properties

        /// <summary>
        /// Gets the range of valid Blacklight ports.
        /// </summary>
        private static IEnumerable<int> ValidRedundantBlacklightPortNumbers
        {
            get
            {
                // Min up to Max inclusive; for example, Min 1 and Max 5 give 1, 2, 3, 4, 5.
                return AssignerRegularityHelper.AllRegulars(AssignerRegularity.BlacklightPort);
            }
        }
        /// <summary>
        /// The handler runs when the user invokes FORCEBLacklight; an invalid port prints a message
        /// and returns before anything is traced.
        /// </summary>
        private void ExecuteForceCommand(UserArgumentValues userArgumentValues)
        {
            int portNumber;

            // The port is a mandatory argument, so a value that does not parse as Int32 reaches an
            // assertion.
            if (!userArgumentValues.GetInt32ValueForArgument(PortNumberArgName, out portNumber))
            {
                PriroraAssert.Assert(false);
            }

            // Contains enumerates the full range again on every call; with a range of 1 to 5, port
            // 7 prints the error and stops here.
            if (!ValidRedundantBlacklightPortNumbers.Contains(portNumber))
            {
                Console.WriteLine("Invalid Blacklight port number.");
                return;
            }

            BlacklightDeviceType deviceType;

            // The device type is parsed into BlacklightDeviceType; if parsing fails, the same
            // assertion as for the port is reached.
            if (!userArgumentValues.GetEnumValueForArgument(DeviceTypeArgName, out deviceType))
            {
                PriroraAssert.Assert(false);
            }

            RedundancyRank dspCoreRedundancyRank;

            // The rank is optional; when it is absent or unreadable, Main (a standalone core's one engine) is used.
            if (!userArgumentValues.GetEnumValueForArgument(DspCoreRedundancyRankArgName, out dspCoreRedundancyRank))
            {
                dspCoreRedundancyRank = RedundancyRank.Main;
            }

            // For example, port 3 with no rank given reads "BL II 3 to <device type> on Main DSP
            // Core via command line".
            string announcement = string.Format("BL II {0} to {1} on {2} DSP Core via command line", portNumber, deviceType, dspCoreRedundancyRank);
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Forcing {0}", announcement);
            try
            {
            }
            catch (Exception ex)
            {
                // Only the exception message is logged, as a warning; the exception is not
                // rethrown, so the console command returns normally.
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "Failed to force {0}: {1}.", announcement, ex.Message);
            }
        }


        #endregion
    }
}
