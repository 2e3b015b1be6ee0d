/*
 * Drives the MP8R stage box. For each audio input channel it builds name, label, mic gain, pad and
 * phantom power parameters, and links the last three to MicGainConMonValueManager instances that
 * send per-channel RedNet commands. Unit change messages from the device flow back through
 * ChannelStateUpdater, which finds those parameters by name, gives them the channel block values,
 * and registers accepted values with their managers. LicenceStateUpdater sets every parameter's
 * read-only state from the MP8R licence feature, and this is re-applied whenever the registry
 * reports a change. Instances are created only through the nested factory, which DriverComposer
 * registers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using PRIRORA.DanteRedNetVendor.Device;
using PRIRORA.DanteRedNetVendor.Implementation;
using static PRIRORA.DanteRedNetVendor.Implementation.Constants;
using PRIRORA.IODevice;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RedNetStageBox.Driver;
using PRIRORA.Severity;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.UtilsLib;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;

namespace RedNetStageBox.Driver
{
    /// <summary>
    /// The MP8R.
    /// </summary>
    [DeviceClassification(Mp8rDeviceClassification.ModelName, false)]
    [DeviceSpecification(8, 0, 0, 0, 0, 0, ImplementsRedNetConMonProtocol = true)]
    internal sealed class Mp8rDeviceDriver : BaseDeviceDriver, IHostsDeviceParameters
    {
        /// <summary>
        /// Information tracing source.
        /// </summary>
        private static readonly SeverityTraceSource InfoTraceSource
            = new SeverityTraceSource($"{Mp8rDeviceClassification.ModelName}_DeviceDriver(info)", SourceLevels.Information);

        /// <summary>
        /// Error tracing source.
        /// </summary>
        private static readonly SeverityTraceSource ErrorTraceSource
            = new SeverityTraceSource($"{Mp8rDeviceClassification.ModelName}_DeviceDriver", SourceLevels.Error);

        /// <summary>
        /// Initialises a new instance of the <see cref="Mp8rDeviceDriver"/> class.
        /// </summary>
        /// <inheritdoc />
        private Mp8rDeviceDriver(IHostsDevices host, ushort indexOnHost)
            : base(host, indexOnHost)
        {
            // Licence changes after construction re-run UpdateLicensedState, so existing
            // parameters switch between writable and read-only without being rebuilt.
            LicensedFeaturesProviderRegistry.Instance.LicensedFeaturesChanged += OnLicensedFeaturesChanged;
        }

        #region Properties

        /// <inheritdoc />
        public override SeverityTraceSource Trace => ErrorTraceSource;

        /// <inheritdoc />
        public override SeverityTraceSource InfoTrace => InfoTraceSource;

        /// <inheritdoc />
        bool IHostsDeviceParameters.CanBeWrittenTo => true;

        /// <inheritdoc />
        Families IHostsDeviceParameters.Family => Families.Dante;

        /// <inheritdoc />
        string IHostsDeviceParameters.ParameterNamePrefix => Mp8rDeviceClassification.ModelName + ".";

        /// <inheritdoc />
        string IHostsDeviceParameters.ParameterNameSuffix => string.Empty;

        #endregion

        #region Overrides of Device

        /// <summary>
        /// Generic initialise of the device.
        /// </summary>
        protected override void BuildIOParameters()
        {
            var audioInputCollection = GetDeviceIOCollection(SubHostId.Audio);
            if (audioInputCollection != null)
            {
                // ForEach also passes each input's index; that index becomes the channel number of
                // the value managers and, later, the ChannelBlocks index in unit change messages.
                audioInputCollection.Inputs.ForEach(AssignAudioInputParameters);
            }

            // Must follow parameter creation, because LicenceStateUpdater only touches parameters
            // already attached to each input; running it earlier would leave the new parameters
            // writable even when unlicensed.
            UpdateLicensedState();
            base.BuildIOParameters();
        }
        #endregion

        #region RedNet Specific Stuff

        private void UpdateLicensedState()
        {
            var n = new LicenceStateUpdater();
            // Apply passes the inverse of this flag as the read-only value, so an unlicensed
            // feature locks every parameter.
            n.isLicensed = LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(LicensedFeature.RedNetMp8r);

            var audioInputCollection = GetDeviceIOCollection(SubHostId.Audio);
            if (audioInputCollection == null)
            {
                return;
            }
            audioInputCollection.Inputs.ForEach(n.Apply);
        }

        private void OnLicensedFeaturesChanged(object sender, EventArgs e)
        {
            UpdateLicensedState();
        }

        public override void ProcessUnitChangeMessage(UnitChangeMessage message)
        {
            var m = new ChannelStateUpdater();
            m.driver = this;
            m.message = message;

            // Index is used directly, so ChannelBlocks must have at least as many entries as there
            // are audio inputs.
            GetDeviceIOCollection(SubHostId.Audio).Inputs.ForEach(m.Apply);
        }

        /// <summary>
        /// Assign RedNet audio input parameters.
        /// </summary>
        private void AssignAudioInputParameters(DeviceIO deviceIO, int index)
        {
            // Inputs of any other type get no parameters, so they are never locked by the licence
            // or updated from unit change messages.
            if (deviceIO is GenericDanteDeviceAudioInputChannel audioInput)
            {
                var nameParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Name"));

                var labelParameter = new StringDeviceParameter(this.BuildDeviceParameterContext("Label"));
                // The label is made read-only with the driver as the first argument, separately
                // from the licence call, which uses a fixed string.
                labelParameter.UpdateReadOnly(this, true, true);

                audioInput.NameParameter = nameParameter;
                audioInput.LabelParameter = labelParameter;

                // Gain is limited to 10–65 dB and starts at 10 dB. The name passed here must match
                // the one IsMicGainParameter builds, or device reports will no longer reach this
                // parameter.
                var gainParameter = new GainDeviceParameter(
                    this.BuildDeviceParameterContext("MicGain"),
                    new DecibelRange { LowerLimitDecibels = 10, UpperLimitDecibels = 65 },
                    initialValue: 10f);
                
                ((ISupportsConMonValueManager)gainParameter).ConMonValueManager = new MicGainConMonValueManager(Command.SetChannelGain, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)index);

                // Pad and phantom power are switches that start off; their managers send 1 or 0 as
                // the channel value through ToChannelValue.
                var gainPadParameter = new SwitchDeviceParameter(
                    this.BuildDeviceParameterContext("Pad"), false);

                ((ISupportsConMonValueManager)gainPadParameter).ConMonValueManager = new MicGainConMonValueManager(Command.SetChannelPad, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)index);

                var phantomPowerParameter = new SwitchDeviceParameter(
                    this.BuildDeviceParameterContext("PhantomPower"), false);

                ((ISupportsConMonValueManager)phantomPowerParameter).ConMonValueManager = new MicGainConMonValueManager(Command.SetChannelPhantom, ConMonDeviceHost.ConMonDevice as RedNetConMonDevice, (byte)index);

                DeviceParameter[] parameters = {
                    nameParameter,
                    labelParameter,
                    gainParameter,
                    gainPadParameter,
                    phantomPowerParameter
                };

                parameters.ConfigureStatePropagationPolicy();

                audioInput.AttachParameters(parameters);
            }
        }

        #endregion

        #region Helper classes

        /// <summary>
        /// Commands executor/factory.
        /// </summary>
        internal sealed class Mp8rDeviceDriverFactory : DeviceDriverFactory
        {
            private readonly DanteDeviceClassification classification;

            /// <summary>
            /// Initialises a new instance of the <see cref="Mp8rDeviceDriverFactory"/> class.
            /// </summary>
            internal Mp8rDeviceDriverFactory(Mp8rDeviceClassification classification)
            {
                this.classification = classification;
            }

            /// <inheritdoc />
            public override DanteDeviceClassification DeviceClassification => classification;

            /// <inheritdoc />
            public override System.Type DeviceType => typeof(Mp8rDeviceDriver);

            /// <inheritdoc />
            protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost)
            {
                // The driver constructor is private, so this factory is the only way instances are
                // built.
                return new Mp8rDeviceDriver(host, indexOnHost);
            }
        }

        /// <summary>
        /// Holds the licence flag so that its Apply method can be passed to ForEach, which supplies
        /// each input and its index.
        /// </summary>
        private sealed class LicenceStateUpdater
        {
            public bool isLicensed;

            internal void Apply(DeviceIO deviceIO, int index)
            {
                foreach (var d in deviceIO.DeviceParameters)
                {
                    // Every parameter of the input, the label included, gets the same read-only
                    // state under this fixed string.
                    d.UpdateReadOnly("RedNetMP8RLicence", !this.isLicensed, true);
                }
            }
        }

        /// <summary>
        /// Carries the driver and the incoming message into Apply, which ForEach calls once per
        /// audio input.
        /// </summary>
        private sealed class ChannelStateUpdater
        {
            public Mp8rDeviceDriver driver;

            public PRIRORA.DanteRedNetVendor.Implementation.UnitChangeMessage message;

            internal void Apply(DeviceIO deviceIO, int index)
            {
                var gainParameter = deviceIO.DeviceParameters.FirstOrDefault(IsMicGainParameter);
                var rawGain = this.message.ChannelBlocks[index].Gain;
                // Null when the input has no such parameter; the ?? below treats that as not set.
                var gainWasSet = gainParameter?.ProcessNativeValue(rawGain);
                // Only a value the parameter accepted is registered, so the manager compares later
                // requests with values the parameter has actually taken.
                if (gainWasSet ?? default(bool))
                {
                    (((ISupportsConMonValueManager)gainParameter).ConMonValueManager as MicGainConMonValueManager)?.RegisterReceivedState(rawGain);
                }
                ErrorTraceSource.TraceInformation($"{index} Gain: {rawGain} (set? = {gainWasSet})");

                var padParameter = deviceIO.DeviceParameters.FirstOrDefault(IsPadParameter);
                // Any nonzero byte counts as on: 0 is false, while 1 or 2 are true.
                var rawPad = this.message.ChannelBlocks[index].MicPad > 0;
                var padWasSet = padParameter?.ProcessNativeValue(rawPad);
                if (padWasSet ?? default(bool))
                {
                    (((ISupportsConMonValueManager)padParameter).ConMonValueManager as MicGainConMonValueManager)?.RegisterReceivedState(rawPad);
                }
                // Logs the raw byte instead of the derived bool.
                ErrorTraceSource.TraceInformation($"{index} Pad: {this.message.ChannelBlocks[index].MicPad} (set? = {padWasSet})");

                var phantomParameter = deviceIO.DeviceParameters.FirstOrDefault(IsPhantomPowerParameter);
                var rawPhantom = this.message.ChannelBlocks[index].Phantom > 0;
                var phantomWasSet = phantomParameter?.ProcessNativeValue(rawPhantom);
                if (phantomWasSet ?? default(bool))
                {
                    (((ISupportsConMonValueManager)phantomParameter).ConMonValueManager as MicGainConMonValueManager)?.RegisterReceivedState(rawPhantom);
                }
                ErrorTraceSource.TraceInformation($"{index} Phantom: {this.message.ChannelBlocks[index].Phantom} (set? = {phantomWasSet})");
            }

            internal bool IsMicGainParameter(DeviceParameter parameter)
            {
                // Compares the full built name, so the base name must match the one in
                // AssignAudioInputParameters; if it does not, FirstOrDefault returns null and that
                // value is skipped.
                return parameter.Name.Equals(this.driver.BuildDeviceParameterName("MicGain"));
            }

            internal bool IsPadParameter(DeviceParameter parameter)
            {
                return parameter.Name.Equals(this.driver.BuildDeviceParameterName("Pad"));
            }

            internal bool IsPhantomPowerParameter(DeviceParameter parameter)
            {
                return parameter.Name.Equals(this.driver.BuildDeviceParameterName("PhantomPower"));
            }
        }

        #endregion
    }
}
