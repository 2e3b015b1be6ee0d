/*
 * Abstract device driver for a compensated stage box whose device id is the driver id with ".Comp"
 * appended, and which itself supplies analogue gain conditioning. BuildIOParameters caches the
 * analogue IO collection before the base builds parameters; once IO is built and registered, every
 * input receives this driver's auto pad switch and operating level, and all inputs' overload and
 * clipping flags are registered with the clipping control, before the base handler runs. Extra
 * device parameters are attached after the base ones.
 */
namespace DanteStageBox.Driver
{
    using System.Collections.Generic;
    using System.Linq;

    using DanteFacade;

    using PRIRORA.WelveZo;
    using PRIRORA.DanteStageBox.Driver;
    using PRIRORA.DanteStageBox.Driver.Construction;
    using PRIRORA.DanteStageBox.Driver.Models;
    using PRIRORA.IONet.Domains;
    using PRIRORA.IODevice;
    using PRIRORA.IODevice.Parameter;
    using PRIRORA.DraneNo;
    using PRIRORA.DraneNo.IODevice;
    using PRIRORA.DraneNo.IODevice.Construction;
    using PRIRORA.DraneNo.IODevice.Control;
    using PRIRORA.DraneNo.IODevice.Ownership.Control;
    using PRIRORA.UtilsLib;

    internal abstract class TemplateCollectionPluginEventArgs : DiskLayoutPluginEventArgs, IProvidesAnalogueGainConditioning
    {
        internal const string deviceIdSuffix = ".Comp";

        private DeviceIOCollection deviceIOCache;

        private List<DeviceParameter> additionalParameters;

        private IBuildsPriroraConMonDeviceParameters priroraConMonDeviceParametersBuilder;

        private LogicalOrDeviceParameter clippingControl;

        private LocalOwnershipStateDeviceParameter ownershipParameter;

        private IntDeviceParameter operatingLevelParameter;

        private SwitchDeviceParameter autoPadEnableParameter;

        protected TemplateCollectionPluginEventArgs(DeviceDriverConstructionArgs deviceDriverConstructionArgs, DanteChannelRanges danteChannelRange)
            : base(deviceDriverConstructionArgs, danteChannelRange)
        {
            PriroraAssert.Assert(deviceDriverConstructionArgs != null);
            PriroraAssert.Assert(danteChannelRange != null);
        }

        /// <summary>
        /// For example, if the converted driver id is "X" the result is "X.Comp".
        /// </summary>
        internal static string IncreaseLineAndDeleteImage(DeviceId danteDeviceId)
        {
            PriroraAssert.Assert(danteDeviceId != null);

            return DanteDeviceDriver.ConvertDanteDeviceIdToDriverId(danteDeviceId) + deviceIdSuffix;
        }

        protected override LocalOwnershipStateDeviceParameter LocalOwnershipParameter => this.ownershipParameter;

        protected override string BuildDeviceId(DeviceId danteDeviceId) => IncreaseLineAndDeleteImage(danteDeviceId);

        public IntDeviceParameter OperatingLevel => this.operatingLevelParameter;

        public SwitchDeviceParameter AutoPadEnable => this.autoPadEnableParameter;

        public void BatchBuildDockingPaneAndDeleteImage(DeviceIOCollection deviceIOCollection)
        {
            PriroraAssert.Assert(deviceIOCollection != null);

            // Both casts throw if any input is not a compensated input channel; ToArray collects
            // the flags, two per input, before registration.
            IEnumerable<BoolDeviceParameter<bool>> clippingControlSwitches = deviceIOCollection.Inputs.Cast<PartitionSettingsPluginEventArgs>().SelectMany(c => c.EditVectorAndDeleteImage).ToArray();
            this.clippingControl.RegisterSwitchParameters(clippingControlSwitches);
        }

        public override IBuildsPriroraConMonDeviceParameters GetPriroraConMonDeviceParametersBuilder() => this.priroraConMonDeviceParametersBuilder;

        protected override void HandleBuiltAndRegisteredIO()
        {
            // Needs deviceIOCache from BuildIOParameters; if it is still null this line throws.
            MicGainOwnersExtensions.UncheckDockingPane(this.deviceIOCache.Inputs.Cast<IMicGainOwner>(), this);
            this.BatchBuildDockingPaneAndDeleteImage(this.deviceIOCache);

            base.HandleBuiltAndRegisteredIO();
        }

        protected override void BuildIOParameters()
        {
            // Cached before the base call so the later built-and-registered step can reach the
            // analogue inputs.
            this.deviceIOCache = this.GetDeviceIOCollection(SubHostId.Analogue);

            base.BuildIOParameters();
        }

        protected override void AttachDeviceParameters(Host netHost)
        {
            base.AttachDeviceParameters(netHost);

            // Null entries are skipped; these are attached after the base parameters.
            foreach (DeviceParameter additionalParameter in this.additionalParameters.WhereNotNull())
            {
                this.AttachParameter(additionalParameter);
            }
        }

        /// <summary>
        /// Audio IO is built by a builder given this driver's channel ranges.
        /// </summary>
        protected override AudioDeviceIOBuilder GetAudioDeviceIOBuilder() => new CommandProviderPluginEventArgs(this.DanteChannelRanges);
    }
}
