/*
 * Configures a Blacklight port driver's MADI ports for a TDM device attached as a single unit, and
 * is exported through MEF as one shared IHandlesBlacklightDeviceType instance. Configuration and
 * detection take the same path: each writes an Information trace naming the handler, then runs the
 * same port setup. That setup refreshes the fitted states, turns off every secondary MADI port,
 * and sets each primary port to no redundancy and turns it on. It then calls MakeIoUnavailable on
 * the MADI-over-Blacklight object.
 */
using System.ComponentModel.Composition;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes.IODevice;

namespace Blacklight
{
    /// <summary>
    ///     Service for Blacklight hardware.
    /// </summary>
    [Export(typeof(IHandlesBlacklightDeviceType))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    internal sealed class SingleTdmDeviceHandler : IHandlesBlacklightDeviceType
    {
        #region Instance Values

        #endregion

        #region Constructors

        /// <summary>
        ///     Creates a new <see cref="SingleTdmDeviceHandler" />.
        /// </summary>
        public SingleTdmDeviceHandler()
        {
            
        }
        #endregion
        #region Methods
        #endregion
        #region Properties
        /// <summary>
        /// Matches this handler to the TdmDevice type, and the returned value is fixed.
        /// </summary>
        public BlacklightDeviceType HandledDeviceType => BlacklightDeviceType.TdmDevice;
        /// <summary>
        /// No MADI port label is supplied for this device type.
        /// </summary>
        public string MadiPortLabel => string.Empty;

        public void HandleConfigurationOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            blacklightPortDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                             0,
                                             "Configuring \"{0}\" as single device",
                                             this);

            ConfigurePorts(blacklightPortDriver);
        }

        public void HandleDetectionOnPort(PrimaryBlacklightPortDriver blacklightPortDriver)
        {
            blacklightPortDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Information,
                                                  0,
                                                  "Detected \"{0}\" as single device",
                                                  this);

            ConfigurePorts(blacklightPortDriver);
        }

        /// <summary>
        /// All secondary ports are switched off before any primary is switched on, and
        /// MakeIoUnavailable runs only after both loops have finished.
        /// </summary>
        private void ConfigurePorts(PrimaryBlacklightPortDriver portDriver)
        {

            var madiOnBlacklight = portDriver.MadiOnBlacklight;
            madiOnBlacklight.RefreshAllMadiPortIsFittedStates();
            foreach (var secondaryPort in madiOnBlacklight.SecondaryMadiPorts)
            {
                secondaryPort.IsActive = false;
                // Redundancy is not changed on secondary ports here, so this logs whatever scheme
                // each port already had.
                portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                                            0,
                                            "{0} secondary redundancy is now {1}", secondaryPort, secondaryPort.Redundancy);
            }
            foreach (var primaryPort in madiOnBlacklight.PrimaryMadiPortDrivers)
            {
                primaryPort.ConfigureRedundancy(RedundancyScheme.NotSupported);
                primaryPort.IsActive = true;
                portDriver.Trace.TraceEvent(System.Diagnostics.TraceEventType.Verbose,
                                            0,
                                            "{0} primary redundancy is now {1}", primaryPort, primaryPort.Redundancy);
            }
            madiOnBlacklight.MakeIoUnavailable();
        }
        #endregion
    }
}
