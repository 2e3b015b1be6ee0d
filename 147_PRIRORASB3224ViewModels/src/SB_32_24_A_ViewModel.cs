/*
 * Builds the view model for the SB 32.24 device variant, plus a handler that creates it for that
 * classification. The constructor sizes each component from fixed counts and registers all of them
 * as children. The properties expose these components through interfaces, and the interfaces the
 * class implements mark which device features it offers. The SRC switch of the second Dante module
 * is reached through the modules collection rather than stored.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;

namespace PRIRORA.SB_32_24.ViewModels
{
    [DeviceClassification("SB 32.24", false)]
    [ScopeRegularity(Regularity)]
    [ScopeNamePrefix("NetIoSB3224A.")]
    public class SB_32_24_A_ViewModel
        : SB_32_24_ViewModel, IOwnable, IHasChannels, IHasAesChannels, IHasChannelSwitches,
        IHasOperatingLevel, IHasDanteModules, IHasSrcOnSecondDanteModule, IHasRecalibrateAll, IResettable
    {
        /// <summary>
        /// The defaults are 32 analogue inputs, 16 analogue outputs, 8 digital channels with 8
        /// digital switches, 2 Dante modules and 4 channel switches.
        /// </summary>
        public SB_32_24_A_ViewModel() : this(32, 16, 8, 8, 2, 4) { }

        /// <summary>
        /// The base receives two fans, two power supplies and one temperature sensor, passed
        /// positionally in the same order that the B variant names them.
        /// </summary>
        private SB_32_24_A_ViewModel(int analogueInputChannelCount, int analogueOutputChannelCount, int digitalChannelCount,
            int digitalChannelSwitchCount, int danteModuleCount, int channelSwitchCount) :
            base(2, 2, 1)
        {
            // Each assignment yields the interface-typed property, so the as casts restore the
            // concrete type for registration. The casts cannot yield null because each object was
            // just built. ChannelSwitches must be assigned before the digital channels, which are
            // constructed with it.
            AddChildren(
                (OperatingLevel = new OperatingLevelViewModel()) as OperatingLevelViewModel,
                (Ownership = new DeviceOwnershipViewModel()) as DeviceOwnershipViewModel,
                (ChannelSwitches = new ChannelSwitchesViewModel(channelSwitchCount)) as ChannelSwitchesViewModel,
                ChannelSwitchesEnabled = new LedAssignerControlViewModel(),
                (Channels = new ChannelsViewModel(analogueInputChannelCount, analogueOutputChannelCount)) as ChannelsViewModel,
                (AesChannels = new DigitalChannelsViewModel(digitalChannelCount, digitalChannelSwitchCount, ChannelSwitches)) as DigitalChannelsViewModel,
                (DanteModules = new DanteModulesViewModel(danteModuleCount)) as DanteModulesViewModel,
                RecalibrateAll = new LedSwitchAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Scope numbering is one-based, so the device at Index 0 is Regular 1.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

        [AssignableComponent("AesChannels")]
        public IAesChannelsVm AesChannels { get; private set; }

        [AssignableComponent("ChannelSwitches")]
        public IChannelSwitchesVm ChannelSwitches { get; private set; }

        [AssignableControl("ChannelSwitchesEnabled", "PRIRORA.SB_32_24.DeviceParameterId.ChannelSwitchesEnabled")]
        public LedAssignerControlViewModel ChannelSwitchesEnabled { get; private set; }

        [AssignableComponent("DanteModules")]
        public IDanteModulesVm DanteModules { get; private set; }

        [AssignableControl("RecalibrateAll", "PRIRORA.SB_32_24.DeviceParameterId.RecalibrateAll")]
        public LedSwitchAssignerControlViewModel RecalibrateAll { get; private set; }

        [AssignableControl("Reset", "PRIRORA.SB_32_24.DeviceParameterId.DeviceReset")]
        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        /// <summary>
        /// Reads the second Dante module, which exists with the default count of two. It returns
        /// null when that module is not an IDanteModuleWithSrcVm.
        /// </summary>
        public LedSwitchAssignerControlViewModel? SrcOnSecondDanteModuleEnabled => DanteModules.Modules[1] is IDanteModuleWithSrcVm vm ? vm.SrcEnabled : null;

        /// <summary>
        /// This is the display name of the variant, and it matches the classification attribute.
        /// </summary>
        protected override string UserFriendlyClassification => "SB 32.24";
    }

    [DeviceClassification("SB 32.24", false)]
    public sealed class SB_32_24_A_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new SB_32_24_A_ViewModel();
        }
    }
}
