/*
 * Builds the view model tree for the SB 16.12 A device: an operating level, ownership, analogue
 * channels, AES channels, Dante modules, and two device-wide switches for recalibrate-all and
 * reset. The public constructor passes fixed layout constants to a private one, which calls the
 * base with (1, 2, 1). It creates each component, stores it in a property typed by its interface
 * and registers all seven children in one AddChildren call. Regular is Index plus one, so Index 0
 * gives 1. SrcOnSecondDanteModuleEnabled reaches into the second Dante module for its SrcEnabled
 * switch when that module supports it.
 */
using System;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces.Device;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// Device "SB 16.12" viewmodel.
    /// </summary>
    [DeviceClassification("SB 16.12", false)]
    [ScopeNamePrefix("NetIoSB1612A.")]
    [ScopeRegularity(Regularity)]
    public class SB_16_12_A_ViewModel : SB_16_12_ViewModel, IOwnable, IHasChannels, IHasAesChannels, IHasOperatingLevel, IHasDanteModules, IHasSrcOnSecondDanteModule, IHasRecalibrateAll, IResettable
    {
        /// <summary>
        /// Layout constants. They reach the component constructors only through the public
        /// constructor, so changing one changes every instance.
        /// </summary>
        private const int ChannelsPerLine = 16;
        private const int NumberOfAnalogLines = 8;
        private const int AudioChannelsPerDigitalModule = 4;
        private const int DigitalModules = 4;
        private const int VersionsPerModule = 2;

        /// <summary>
        /// The public constructor fixes the layout, as the box has it: 16 analogue inputs and 8
        /// analogue outputs, 4 AES inputs and 4 AES outputs, and 2 Dante modules.
        /// </summary>
        public SB_16_12_A_ViewModel() : this(ChannelsPerLine, NumberOfAnalogLines, AudioChannelsPerDigitalModule, DigitalModules, VersionsPerModule)
        {
        }

        /// <summary>
        /// Private, so callers cannot choose a layout. Each component is built in a local first, so
        /// the same object is both stored in its property and registered as a child.
        /// </summary>
        private SB_16_12_A_ViewModel(int channelsPerLine, int numberOfLines, int audioChannelsPerDigitalModule, int digitalModules, int versionsPerModule)
            : base(1, 2, 1)
        {
            var operatingLevel = new OperatingLevelViewModel();
            OperatingLevel = operatingLevel;
            var ownership = new DeviceOwnershipViewModel();
            Ownership = ownership;
            // ChannelsViewModel receives 16 and 8 here, and DigitalChannelsViewModel below
            // receives 4 and 4.
            var channels = new ChannelsViewModel(channelsPerLine, numberOfLines);
            Channels = channels;
            var aesChannels = new DigitalChannelsViewModel(audioChannelsPerDigitalModule, digitalModules);
            AesChannels = aesChannels;
            // VersionsPerModule (2) is the Dante modules view model's module count: the box has two.
            var danteModules = new DanteModulesViewModel(versionsPerModule);
            DanteModules = danteModules;

            // Seven children in total. RecalibrateAll and Reset are created inline through their
            // private setters, so they have no separate local.
            AddChildren(operatingLevel,
                        ownership,
                        channels,
                        aesChannels,
                        danteModules,
                        RecalibrateAll = new LedSwitchAssignerControlViewModel(),
                        Reset = new LedSwitchAssignerControlViewModel());
        }

        #region Implementation of IHasOperatingLevel

        /// <summary>
        /// Gets the regular specifier 'value'.
        /// The regular induced displacement (offset) of an assignables scope.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        /// <summary>
        /// Each component attribute takes its name from nameof on the property, so renaming a
        /// property keeps the attribute string and the property name identical.
        /// </summary>
        [AssignableComponent(nameof(OperatingLevel))]
        public IOperatingLevel OperatingLevel
        {
            get { return _operatingLevel; }
            private set { _operatingLevel = value; }
        }

        #endregion

        [AssignableComponent(nameof(Ownership))]
        public IOwnership Ownership
        {
            get { return _ownership; }
            private set { _ownership = value; }
        }

        [AssignableComponent(nameof(Channels))]
        public IChannelsVm Channels
        {
            get { return _channels; }
            private set { _channels = value; }
        }

        [AssignableComponent(nameof(AesChannels))]
        public IAesChannelsVm AesChannels
        {
            get { return _aesChannels; }
            private set { _aesChannels = value; }
        }

        [AssignableComponent(nameof(DanteModules))]
        public IDanteModulesVm DanteModules
        {
            get { return _danteModules; }
            private set { _danteModules = value; }
        }

        /// <summary>
        /// Gets the display and control that manages recalibrating all controls.
        /// </summary>
        [AssignableControl("RecalibrateAll", "PRIRORA.SB_16_12.DeviceParameterId.RecalibrateAll")]
        public LedSwitchAssignerControlViewModel RecalibrateAll
        {
            get { return _recalibrateAll; }
            private set { _recalibrateAll = value; }
        }

        /// <summary>
        /// Gets the display and control that manages resetting all controls.
        /// </summary>
        [AssignableControl("Reset", "SB_16_12.DeviceA.DeviceReset")]
        public LedSwitchAssignerControlViewModel Reset
        {
            get { return _reset; }
            private set { _reset = value; }
        }

        #region Implementation of IHasSrcOnSecondDanteModule

        /// <summary>
        /// Evaluated on every read. It takes the second entry of Modules and yields null, rather
        /// than throwing, when that entry is null or not an IDanteModuleWithSrcVm. It relies on
        /// Modules having at least two entries, matching the module count 2 passed in the
        /// constructor.
        /// </summary>
        public LedSwitchAssignerControlViewModel SrcOnSecondDanteModuleEnabled => (DanteModules.Modules[1] as IDanteModuleWithSrcVm)?.SrcEnabled;

        #endregion

        /// <summary>
        /// Returns the same text as the DeviceClassification attribute on the class.
        /// </summary>
        protected override string UserFriendlyClassification => "SB 16.12";

        /// <summary>
        /// Backing fields, written only by the private setters during construction.
        /// </summary>
        private IOperatingLevel _operatingLevel;
        private IOwnership _ownership;
        private IChannelsVm _channels;
        private IAesChannelsVm _aesChannels;
        private IDanteModulesVm _danteModules;
        private LedSwitchAssignerControlViewModel _recalibrateAll;
        private LedSwitchAssignerControlViewModel _reset;
    }
}
