/*
 * Drives one primary Blacklight port: it owns the port's MADI drivers, tracks the detected and
 * configured device types, and keeps the hardware in step with them. Setting DetectedDeviceType
 * flips IsActive, which runs either the matching device-type handler's detection step or the
 * NoDevice handler. Setting ConfiguredDeviceType runs the handler's configuration step, then
 * UpdateDriver and the change event. UpdateDriver pushes the configured mode and type to the
 * hardware through a TdmConfigurator, and it runs again on init completion and on each sample-rate
 * change. On Live-family builds the configured type follows the configured port mode after
 * FinishInit and on each mode change.
 */
using System;
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.IODevice;
using Options;
using PRIRORA.UtilsLib;
using Blacklight;

namespace PRIRORA.Blacklight
{
    /// <summary>
    /// Object that represents and provides access to a Blacklight device.
    /// </summary>
    public class PrimaryBlacklightPortDriver : BlacklightPortDriver, IHasSampleRate, IDiagnosticComponent
    {
        #region Constructors

        /// <summary>
        /// Order matters here. _madiOnBlacklight and _deviceTypeDictionary must be set before
        /// HandleNoDeviceOnPort, which uses both through the NoDevice handler. IsFittedChanged is
        /// subscribed only afterwards, so fitted changes raised during that first reset do not
        /// reach HandleMadiOnBlacklightIsFittedChanged.
        /// </summary>
        internal PrimaryBlacklightPortDriver(int portNumber, BlacklightPortNetDomains blacklightPortNetDomains, IBlacklightEnvironment blacklightEnvironment, BlacklightDeviceTypeHandlers deviceTypeDictionary, RedundancyRank dspCoreRedundancyRank)
            : base(portNumber, dspCoreRedundancyRank)
        {
            PriroraAssert.Assert(blacklightPortNetDomains != null);
            PriroraAssert.Assert(deviceTypeDictionary != null);

            // Status monitor
            if (Options.Options.IsBroadcastFamily)
            {
                // Only broadcast-family builds get the monitor that checks the detected device
                // type against the configured one.
                ErrorStateMonitor = new PrimaryBlacklightPortErrorStateMonitor(this);
            }

            // Event handlers
            _blacklightEnvironment = blacklightEnvironment;
            // This subscription is removed again in Dispose(true).
            _blacklightEnvironment.SampleRateStatus.SampleRateChanged += HandleEnvironmentSampleRateChanged;

            // MADI Blacklight
            _madiOnBlacklight = new MadiOnBlacklightDriver(portNumber, blacklightPortNetDomains, this);

            _blacklightPortNetDomains = blacklightPortNetDomains;

            // Others
            _deviceTypeDictionary = deviceTypeDictionary;

            // Puts all MADI ports into the no-device state before any device is detected.
            HandleNoDeviceOnPort();

            // Event handlers
            MadiOnBlacklight.IsFittedChanged += HandleMadiOnBlacklightIsFittedChanged;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Gets the network domains of the physical MADI port(s) on this Blacklight device.
        /// </summary>
        public BlacklightPortNetDomains BlacklightPortNetDomains
        {
            get { return _blacklightPortNetDomains; }
        }

        /// <summary>
        /// Gets the compatible blacklight port mode that was detected.
        /// </summary>
        public BlacklightPortMode DetectedMode
        {
            // The mode is derived again on every read, so it changes whenever detection does.
            get { return DetectedDeviceType.GetBlacklightPortMode(); }
        }

        public MadiOnBlacklightDriver MadiOnBlacklight
        {
            get { return _madiOnBlacklight; }
        }

        private BlacklightDeviceType _detectedDeviceType;

        /// <summary>
        /// Gets the type of device that is connected to the blacklight port.
        /// </summary>
        public BlacklightDeviceType DetectedDeviceType
        {
            get { return _detectedDeviceType; }
            internal set
            {
                // The lock covers only the compare-and-store. An equal value returns without side
                // effects, and the change handling runs after the lock is released.
                lock (_syncObject)
                {
                    if (_detectedDeviceType == value)
                        return;
                    _detectedDeviceType = value;
                }
                HandleDetectedDeviceTypeChanged();
            }
        }

		public event EventHandler DetectedDeviceTypeChanged;

        private void OnDetectedDeviceTypeChanged()
        {
            // The delegate is copied to a local, so a handler removed on another thread between
            // the check and the call cannot cause a null invocation.
            EventHandler detectedDeviceTypeChanged = DetectedDeviceTypeChanged;
            if (detectedDeviceTypeChanged != null)
            {
                detectedDeviceTypeChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Null means no type has been configured. HandleConfiguredDeviceTypeChanged and the error
        /// monitor both treat null as NoDevice.
        /// </summary>
        private BlacklightDeviceType? _configuredDeviceType;

        /// <summary>
        /// Gets the user configured type of device that is expected on the blacklight port.
        /// </summary>
        /// <value>
        /// The configured device type.
        /// </value>
        public BlacklightDeviceType? ConfiguredDeviceType
        {
            get { return _configuredDeviceType; }
            internal set
            {
                // Same pattern as DetectedDeviceType: the lock covers only the compare-and-store,
                // and the follow-up runs outside it.
                lock (_syncObject)
                {
                    if (_configuredDeviceType == value)
                        return;
                        _configuredDeviceType = value;
                }
                HandleConfiguredDeviceTypeChanged();
            }
        }

        /// <summary>
        /// Returns whether a device is configured, and if that configured device is a bridge device.
        /// </summary>
        public bool IsConfiguredDeviceTypeBridge => _configuredDeviceType != null &&
                                                     BlacklightDeviceTypeExtensions.IsBridgeDeviceType(
                                                         (BlacklightDeviceType) _configuredDeviceType);

        /// <summary>
        /// Event that is raised when ConfiguredDeviceType changes.
        /// </summary>
        public event EventHandler ConfiguredDeviceTypeChanged;

        private void OnConfiguredDeviceTypeChanged()
        {
            EventHandler configuredDeviceTypeChanged = ConfiguredDeviceTypeChanged;
            if (configuredDeviceTypeChanged != null)
            {
                configuredDeviceTypeChanged(this, EventArgs.Empty);
            }
        }

        private bool _isInLiveToBroadcastCompatibilityMode;

        /// <summary>
        /// MadiOnBlacklightDriver reads this flag. For a MadiBnc8 device, only ports with an even
        /// IndexOnHost then count as fitted, for example 0, 2, 4 and 6 out of 0 to 7.
        /// </summary>
        public bool IsInLiveToBroadcastCompatibilityMode
        {
            get { return _isInLiveToBroadcastCompatibilityMode; }
            // Unlike the device-type setters, this setter takes no lock.
            set
            {
                // Is the state not changing?
                if (_isInLiveToBroadcastCompatibilityMode == value)
                {
                    return;
                }
                // State is changing
                _isInLiveToBroadcastCompatibilityMode = value;

                // Re-detect the device in compatibility mode so that additional port configuration is exposed
                if (DetectedDeviceType == BlacklightDeviceType.MadiBnc8)
                {
                    // For a MadiBnc8 device, detection is run again so the fitted and redundancy
                    // state reflect the new mode. For any other detected type, the flag is only
                    // stored.
                    _deviceTypeDictionary.GetDeviceTypeHandler(BlacklightDeviceType.MadiBnc8).HandleDetectionOnPort(this);
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Subscribes to the configured mode's change event so that later mode changes refresh
        /// ConfiguredDeviceType. Until this is called, the three provider properties below return
        /// null because of the ?. operator.
        /// </summary>
        public void SetBlacklightPortModesProvider(IProvidesBlacklightPortFunctions blacklightPortFunctionsProvider)
        {
            PriroraAssert.Assert(Options.Options.SupportsBlacklightPortModes);

            _blacklightPortFunctionsProvider = blacklightPortFunctionsProvider;

            ConfiguredBlacklightPortMode.BlacklightPortModeChanged += HandleConfiguredBlacklightPortModeChanged;
        }

        public IProvidesPhysicalPortMode PhysicalPortMode => _blacklightPortFunctionsProvider?.PhysicalPortMode;

        public IProvidesBlacklightPortMode RequestedBlacklightPortMode =>
            _blacklightPortFunctionsProvider?.RequestedBlacklightPortMode;

        public IProvidesBlacklightPortMode ConfiguredBlacklightPortMode =>
            _blacklightPortFunctionsProvider?.ConfiguredBlacklightPortMode;


        #endregion

        #region Protected Methods



        // Handles the configured device type effects manually themselves to implement known order of operations

        protected void HandleConfiguredDeviceTypeChanged()
        {
            // A missing configuration is handled as NoDevice, whose configuration step does
            // nothing.
            BlacklightDeviceType dt = ConfiguredDeviceType ?? BlacklightDeviceType.NoDevice;

            try
            {
                var handler = _deviceTypeDictionary.GetDeviceTypeHandler(dt);
                // A null handler is tolerated here; in that case only the finally block's work
                // happens.
                handler?.HandleConfigurationOnPort(this);
            }
            finally //(ensures the following calls are made, even if the handler.HandleConfigurationOnPort() is an overriden version that has it's own exception path)
            {
                // If the handler throws, the finally block still runs, and the exception continues
                // upward afterwards. The hardware is updated before listeners hear of the change.
                UpdateDriver();

                BlacklightPortDriver.InfoTrace.TraceEvent(TraceEventType.Information, 0, "Blacklight device configured at {0} changed to {1}.", SystemName, ConfiguredDeviceType);
                OnConfiguredDeviceTypeChanged();

            }
        }

        protected override void OnInitControlComplete()
        {
            // The hardware is configured before the base completion step runs.
            UpdateDriver();
            base.OnInitControlComplete();
        }

        protected override void OnFinishInitComplete()
        {
            // Base completion runs first; only then is the configured type derived from the port
            // mode.
            base.OnFinishInitComplete();

            UpdateConfiguredDeviceTypeBasedOnConfiguredMode();
        }

        protected void HandleDetectedDeviceTypeChanged()
        {
            // IsActive is set to false and then possibly to true, so a switch between two real
            // device types passes through an inactive state instead of staying true. NoDevice
            // leaves the port inactive.
            IsActive = false;
            if (DetectedDeviceType != BlacklightDeviceType.NoDevice)
            {
                IsActive = true;
            }
            BlacklightPortDriver.InfoTrace.TraceEvent(TraceEventType.Information, 0,
                "Blacklight device detected at {0} changed to {1}.", SystemName, DetectedDeviceType);
            OnDetectedDeviceTypeChanged();
        }

        protected override void HandleIsActiveChanged()
        {
            if (IsActive)
            {
                // The handler is looked up from the detected type that was current when IsActive
                // was set.
                var handler = _deviceTypeDictionary.GetDeviceTypeHandler(DetectedDeviceType);
                if (handler == null)
                {
                    // With no handler registered for the detected type, the port is forced back to
                    // inactive instead of being left active with no detection done.
                    IsActive = false;
                }
                else
                {
                    handler.HandleDetectionOnPort(this);
                }
            }
            else
            {
                // Deactivation always resets the MADI ports through the NoDevice handler.
                HandleNoDeviceOnPort();
            }
            base.HandleIsActiveChanged();
        }

        protected void UpdateConfiguredDeviceTypeBasedOnConfiguredMode()
        {
            // Non-Live builds leave ConfiguredDeviceType untouched here. Each assignment goes
            // through the setter, so an unchanged value triggers nothing.
            if (Options.Options.IsLiveFamily)
            {
                switch (ConfiguredBlacklightPortMode.BlacklightPortMode)
                {
                    case BlacklightPortMode.SingleMadi:
                        // SingleMadi keeps MadiBnc8 only if that is what is detected and otherwise
                        // picks MadiBnc4. For example, detected MadiBnc8 gives MadiBnc8, while
                        // detected NoDevice gives MadiBnc4.
                        ConfiguredDeviceType = DetectedDeviceType ==
                                               BlacklightDeviceType.MadiBnc8
                            ? BlacklightDeviceType.
                                MadiBnc8
                            : BlacklightDeviceType.MadiBnc4;
                        break;
                    case BlacklightPortMode.DanteControlNetwork:
                        ConfiguredDeviceType = BlacklightDeviceType.DanteControlNetwork16;
                        break;
                    case BlacklightPortMode.DanteColNetwork:
                        ConfiguredDeviceType = BlacklightDeviceType.DanteColNetwork32;
                        break;
                    default:
                        // Any mode not listed above, including ones added to the enum later,
                        // configures NoDevice.
                        ConfiguredDeviceType = BlacklightDeviceType.NoDevice;
                        break;
                }
            }
            return;
        }

        #endregion

        #region Private Methods
        private void RefreshConfiguredDeviceType()
        {
            UpdateConfiguredDeviceTypeBasedOnConfiguredMode();
        }

        private void HandleNoDeviceOnPort()
        {
            // Used by the constructor and every time IsActive turns false.
            _deviceTypeDictionary.GetDeviceTypeHandler(BlacklightDeviceType.NoDevice).HandleDetectionOnPort(this);
        }

        public override void ConfigureRedundancy(bool redundancyEnabled, RedundancyScheme redundancyScheme)
        {
            // Primary ports always configure as RedundancyRank.Main; the enabled flag and scheme
            // pass through unchanged.
            ConfigureRedundancy(redundancyScheme, RedundancyRank.Main, redundancyEnabled);
        }

        private void HandleMadiOnBlacklightIsFittedChanged(object sender, EventArgs e)
        {
            // Copies the MADI range's fitted state onto this port each time it changes.
            IsFitted = MadiOnBlacklight.IsFitted;
        }
        #endregion

        #region ISampleRateProvider Members

        public SampleRate SampleRate
        {
            get
            {
                // The field is read once into a local, so Dispose setting it to null cannot affect
                // this read after the check. After disposal the rate is SampleRate.None.
                var blacklightEnvironment = _blacklightEnvironment;
                if (blacklightEnvironment == null)
                {
                    return SampleRate.None;
                }
                var sampleRate = blacklightEnvironment.SampleRateStatus.SampleRate;
                // When an environment exists, its rate is expected to always have a value.
                PriroraAssert.Assert(sampleRate.HasValue);
                return sampleRate.Value;
            }
        }

		public event EventHandler<SampleRateEventArgs> SampleRateChanged;

        private void OnSampleRateChanged()
        {
            EventHandler<SampleRateEventArgs> sampleRateChanged = SampleRateChanged;
            if (sampleRateChanged != null)
            {
                sampleRateChanged(this, new SampleRateEventArgs(SampleRate));
            }
        }

        protected virtual void HandleSampleRateChanged()
        {
            // The physical device must be updated first in case
            // updating the port configuration causes a frame to be
            // received.
            UpdateDriver();
            // Listeners are notified only after the hardware has been updated.
            OnSampleRateChanged();
        }

        #endregion

        #region Private Event Handlers

        private void UpdateDriver()
        {
            // A TdmConfigurator is created per call and disposed at the end of the block.
            using (var loader = new TdmConfigurator(_blacklightEnvironment, _madiOnBlacklight,
                ConfiguredBlacklightPortMode, Trace))
            {
                // Connection states for this port's IndexInRange are refreshed even when no device
                // type is configured.
                loader.RefreshTdmChannelConnectionStates(IndexInRange);
                // The device is configured only when a type is set; otherwise the refresh above is
                // all this call does.
                if ((ConfiguredDeviceType != null) && (_configuredDeviceType != null))
                {
                    loader.ConfigureDevice((BlacklightDeviceType) _configuredDeviceType);
                }
            }
        }


        /// <summary>
        /// Returns a <see cref="System.String"/> that represents this instance.
        /// </summary>
        /// <returns>
        /// A <see cref="System.String"/> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            // Example: base text X with detected MadiBnc8 and configured MadiBnc4 gives
            // X[detected: MadiBnc8][configured: MadiBnc4]. Without a configured type, the second
            // bracket is omitted.
            var str = base.ToString();
            var result = new System.Text.StringBuilder(str);
            result.Append("[detected: ").Append(DetectedDeviceType).
                Append("]");
            var deviceType = ConfiguredDeviceType;
            if (deviceType != null)
            {
                result.Append("[configured: ").Append((BlacklightDeviceType) deviceType).Append("]");
            }
            return result.ToString();
        }

        #endregion

        #region Private Fields

        /// <summary>
        /// Guards only the compare-and-store in the two device-type setters.
        /// </summary>
        private readonly object _syncObject = new object();

        private readonly BlacklightPortNetDomains _blacklightPortNetDomains;
        private readonly MadiOnBlacklightDriver _madiOnBlacklight;
        /// <summary>
        /// Not readonly because Dispose clears it. SampleRate returns None once it is null.
        /// </summary>
        private IBlacklightEnvironment _blacklightEnvironment;
        private readonly BlacklightDeviceTypeHandlers _deviceTypeDictionary;

        /// <summary>
        /// Stays null until SetBlacklightPortModesProvider is called.
        /// </summary>
        private IProvidesBlacklightPortFunctions _blacklightPortFunctionsProvider;

        #endregion

        #region Private Event Handlers

        private void HandleEnvironmentSampleRateChanged(object sender, SampleRateEventArgs e)
        {
            HandleSampleRateChanged();
        }

        protected override void Dispose(bool disposing)
        {
            try
            {
                // Only explicit disposal detaches anything. The finally block calls base.Dispose
                // on every path, including both early returns.
                if (!disposing)
                {
                    return;
                }
                // Drops all outside sample-rate subscribers before the environment handler is
                // detached.
                SampleRateChanged = null;

                var blacklightEnvironment = _blacklightEnvironment;
                if (blacklightEnvironment == null)
                {
                    return;
                }
                blacklightEnvironment.SampleRateStatus.SampleRateChanged -=
                    HandleEnvironmentSampleRateChanged;
                _blacklightEnvironment = null;

            }
            finally
            {
                base.Dispose(disposing);
            }

        }

        private void HandleConfiguredBlacklightPortModeChanged(object sender, EventArgs eventArgs)
        {
            // Only reached after SetBlacklightPortModesProvider has subscribed this handler to the
            // configured mode.
            RefreshConfiguredDeviceType();
        }

        #endregion
    }
}
