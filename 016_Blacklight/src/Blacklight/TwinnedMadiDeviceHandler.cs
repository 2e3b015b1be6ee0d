/*
 * Configures a Blacklight port driver's MADI ports for a device of type
 * Madi64RedundancyTwinnedDevice, and is exported through MEF as one shared
 * IHandlesBlacklightDeviceType instance. Configuration and detection each write an Information
 * trace calling the device a twin, then run the same port setup. That setup refreshes fitted
 * states, puts every port in MadiPorts into Mirrored redundancy and activates it, then calls
 * MakeIoUnavailable once all ports are done.
 */
using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    ///     Service for Blacklight hardware.
    /// </summary>
    [Export(typeof(IHandlesBlacklightDeviceType))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class TwinnedMadiDeviceHandler : IHandlesBlacklightDeviceType
    {
        #region Instance Values

        #endregion

        #region Constructors

        /// <summary>
        ///     Creates a new <see cref="TwinnedMadiDeviceHandler" />.
        /// </summary>
        public TwinnedMadiDeviceHandler()
        {
            
        }

        #endregion

        #region Methods

        #endregion
        #region Properties
        /// <summary>
        /// Selects this handler for Madi64RedundancyTwinnedDevice.
        /// </summary>
        public BlacklightDeviceType HandledDeviceType => BlacklightDeviceType.Madi64RedundancyTwinnedDevice;
        /// <summary>
        /// No MADI port label is supplied for this device type.
        /// </summary>
        public string MadiPortLabel => string.Empty;

        public void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            blacklightPortDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                                  0,
                                                  "Configuring \"{0}\" as twin device",
                                                  this);

            ConfigurePorts(blacklightPortDriver);
        }

        public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            blacklightPortDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                                  0,
                                                  "Detected \"{0}\" as twin device",
                                                  this);

            ConfigurePorts(blacklightPortDriver);
        }

        /// <summary>
        /// Unlike the single handler, every MADI port is set to Mirrored redundancy and activated, so
        /// no port is left inactive.
        /// </summary>
        private void ConfigurePorts(PrimaryBlacklightPortDriver portDriver)
        {
            var madiOnBlacklight = portDriver.MadiOnBlacklight;
            madiOnBlacklight.RefreshAllMadiPortIsFittedStates();
            // A single loop runs over the whole MadiPorts set with no primary or secondary split,
            // so every listed port gets identical settings.
            foreach (var port in madiOnBlacklight.MadiPorts)
            {
                // Mirrored redundancy is applied before the port is switched on, and both boolean
                // flags are passed as true for every port.
                port.ConfigureRedundancy( RedundancyScheme.Mirrored, true, true);
                port.IsActive = true;
                portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                                            0,
                                            "{0} redundancy is now {1}", port, port.Redundancy);
            }
            madiOnBlacklight.MakeIoUnavailable();
        }
        #endregion
    }
}
