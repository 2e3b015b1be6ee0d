/*
 * Handles the NoDevice type and is exported as a shared MEF part for IHandlesBlacklightDeviceType.
 * It has an empty MADI port label and makes no change on configuration. On detection it puts every
 * MADI port of the primary port into an inactive state and traces each port's resulting
 * redundancy.
 */
using System.ComponentModel.Composition;
using System.Diagnostics;
using PRIRORA.Blacklight;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    /// <summary>
    /// With the shared creation policy, every importer of IHandlesBlacklightDeviceType receives
    /// this one instance.
    /// </summary>
    [PartCreationPolicy(CreationPolicy.Shared)]
    [Export(typeof(IHandlesBlacklightDeviceType))]
    internal sealed class NoDeviceTypeHandler : IHandlesBlacklightDeviceType
    {
        #region IHandlesBlacklightDeviceType Members
        public BlacklightDeviceType HandledDeviceType
        {
            get { return BlacklightDeviceType.NoDevice; }
        }

        public string MadiPortLabel
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Nothing to configure on an empty port. PrimaryBlacklightPortDriver still runs
        /// UpdateDriver, its trace and its event after this returns.
        /// </summary>
        public void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            //Do nothing by default
        }

        /// <summary>
        /// Deactivates every port and resets primary redundancy to NotSupported; fitted states are
        /// refreshed first, before the ports are deactivated.
        /// </summary>
        public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            // The {0} slot shows this handler's ToString, not the port.
            blacklightPortDriver.Trace.TraceEvent(TraceEventType.Information, 0,
                                               "Configuring \"{0}\" as no device", this);

            MadiOnBlacklightDriver madiOnBlacklight = blacklightPortDriver.MadiOnBlacklight;
            madiOnBlacklight.RefreshAllMadiPortIsFittedStates();
            foreach (var secondaryMadiPortDriver in madiOnBlacklight.SecondaryMadiPorts)
            {
                secondaryMadiPortDriver.IsActive = false;
                // The log runs after IsActive is cleared, so it records the redundancy left once
                // the secondary is deactivated.
                blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} secondary redundancy is now {1}",
                                                   secondaryMadiPortDriver, secondaryMadiPortDriver.Redundancy);
            }

            foreach (var primaryMadiPortDriver in madiOnBlacklight.PrimaryMadiPortDrivers)
            {
                // Redundancy is set to NotSupported with both flags false before the port is
                // deactivated, so the trace below shows that scheme.
                primaryMadiPortDriver.ConfigureRedundancy(RedundancyScheme.NotSupported, false, false);
                primaryMadiPortDriver.IsActive = false;
                blacklightPortDriver.Trace.TraceEvent(TraceEventType.Verbose, 0, "{0} primary redundancy is now {1}",
                                                   primaryMadiPortDriver, primaryMadiPortDriver.Redundancy);
            }

        }
        #endregion
    }
}
