/*
 * Builds the view model for the compensated SB 32.24 B variant plus the handler that creates it
 * for the B classification. The variant has only an operating level, ownership and analogue input
 * channels, each using its compensated type.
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
    [DeviceClassification("SB 32.24 B", false)]
    [ScopeRegularity(Regularity)]
    [ScopeNamePrefix("NetIoSB3224B.")]
    public class SB_32_24_B_ViewModel
        : SB_32_24_ViewModel, IOwnable, IHasChannels, IHasOperatingLevel
    {
        /// <summary>
        /// Only the input count is configurable, and it defaults to 32. This variant has no AES,
        /// channel switch or Dante components.
        /// </summary>
        public SB_32_24_B_ViewModel() : this(32) { }

        private SB_32_24_B_ViewModel(int analogueInputChannelCount) : base(fanCount: 2, psuCount: 2, temperatureSensorCount: 1)
        {
            // As in the A variant, the casts turn each interface-typed assignment back into the
            // concrete compensated type for registration.
            AddChildren(
                (OperatingLevel = new CompensatedOperatingLevelViewModel()) as CompensatedOperatingLevelViewModel,
                (Ownership = new CompensatedDeviceOwnershipViewModel()) as CompensatedDeviceOwnershipViewModel,
                (Channels = new CompensatedChannelsViewModel(analogueInputChannelCount)) as CompensatedChannelsViewModel);
        }

        /// <summary>
        /// Scope numbering is one-based, so Index 0 gives Regular 1.
        /// </summary>
        [ScopeRegularSpecifierProperty]
        public int Regular => Index + 1;

        [AssignableComponent("OperatingLevel")]
        public IOperatingLevel OperatingLevel { get; private set; }

        [AssignableComponent("Ownership")]
        public IOwnership Ownership { get; private set; }

        [AssignableComponent("Channels")]
        public IChannelsVm Channels { get; private set; }

        /// <summary>
        /// The display name carries a Comp suffix that tells this variant apart from the A variant.
        /// </summary>
        protected override string UserFriendlyClassification => "SB 32.24 (Comp)";
    }

    [DeviceClassification("SB 32.24 B", false)]
    public sealed class SB_32_24_B_ClassificationHandler : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel()
        {
            return new SB_32_24_B_ViewModel();
        }
    }
}
