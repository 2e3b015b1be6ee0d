using System.Linq;
using PRIRORA.Blacklight;
using PRIRORA.BulkIO;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace Blacklight
{
    /// <summary>
    /// Helper class which applies TDM configurations on a card basis.
    /// </summary>
    internal class TdmConfigurator : DisposableObject
    {
        #region --- CTOR/INIT ---

        public TdmConfigurator(
            IBlacklightEnvironment blacklightEnvironment,
            MadiOnBlacklightDriver madiOnBlacklightDriver,
            IProvidesBlacklightPortMode blacklightPortMode,
            SeverityTraceSource traceSource)
        {
            _blacklightEnvironment = blacklightEnvironment;
            _madiOnBlacklightDriver = madiOnBlacklightDriver;
            _blacklightPortMode = blacklightPortMode;
            _traceSource = traceSource;
        }

        #endregion // CTOR/INIT

        #region --- Fields ---

        private readonly IBlacklightEnvironment _blacklightEnvironment;
        private readonly SeverityTraceSource _traceSource;
        private readonly MadiOnBlacklightDriver _madiOnBlacklightDriver;
        private readonly IProvidesBlacklightPortMode _blacklightPortMode;
        
        #endregion

        #region --- Operations ---

        /// <summary>
        /// MADI ports in "bridge" mode are disabled in the 48K table.
        /// Because all MADI ports are eventually connected to output slots, we can just toggle
        /// the enabled state of the corresponding output client on the blacklight connection.
        /// </summary>
        internal void ConfigureDevice(BlacklightDeviceType blacklightDevice)
        {
            // Only a bridge device at 48 kHz uses the reduced table. Every other combination keeps
            // all ports active.
            var tableFt = _blacklightEnvironment.SampleRateStatus.SampleRate == SampleRate.Rate48KHZ
                          && blacklightDevice.IsBridgeDeviceType();

            foreach (var madiPort in _madiOnBlacklightDriver.PrimaryMadiPortDrivers)
            {
                // Under the reduced table only host indices 0 to 3 stay active. Otherwise every
                // port is enabled again.
                madiPort.IsActive = !tableFt || madiPort.IndexOnHost < 4; // enable the disabled ports if table is not at 48K
            }
        }

        /// <summary>
        /// Applies the current MADI configuration (MADI or Bridge).
        /// </summary>
        internal void RefreshTdmChannelConnectionStates(int startSlot)
        {
            // The scheme is pushed to every connector before the configuration is built, even when
            // no configuration comes back.
            using (var newConfig = TdmLayoutFactory.CreateLayout(ApplyTdmScheme(), startSlot, _blacklightEnvironment.SampleRateStatus))
            {
                // A null configuration leaves the port connections exactly as they were.
                if (newConfig == null)
                {
                    return;
                }
                _traceSource.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "RefreshTdmChannelConnectionStates {0}: applying {1}.", this, newConfig);
               // Ports are passed in driver order, which fixes which ports get slots and which get
               // disconnected.
               newConfig.ConfigureConnectors(_madiOnBlacklightDriver.PrimaryMadiPortDrivers.Select(madiPortDriver => madiPortDriver.MadiConnector));
            }
        }
        private TdmScheme ApplyTdmScheme()
        {
            var sendSource = GetTdmScheme();

            // Every primary port gets the same scheme.
            _madiOnBlacklightDriver.PrimaryMadiPortDrivers.ForEach(p => p.MadiConnector.SetTdmScheme(sendSource));

            return sendSource;
        }


        private TdmScheme GetTdmScheme()
        {

            // Bridge mode wins when port modes are supported. Otherwise the scheme falls back to
            // Bridge unless locking to MADI over Blacklight is allowed.
            if (Options.Options.SupportsBlacklightPortModes && _blacklightPortMode.BlacklightPortMode.IsBridgeMode())
                return TdmScheme.Block;
            if (!Options.Options.CanLockToMadiOverBlacklight)
                return TdmScheme.Block;

            return TdmScheme.InterleavedPorts;
        }

        #endregion // Operations
    }
}
