/*
 * Holds the device-wide ownership controls: an owner name label, a local ownership state control
 * and switch, and three further switches whose names refer to all channels. The constructor
 * creates every control inside the AddChildren array and assigns its property in the same
 * expression, so each property is set as its child is registered. The class implements IOwnership
 * like the per-channel ownership view model, plus IHasOwnershipChannels for the three channel-wide
 * switches.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;
        private LedSwitchAssignerControlViewModel ownAllUnownedChannels;
        private LedSwitchAssignerControlViewModel ownOrTakeAllChannels;
        private LedSwitchAssignerControlViewModel releaseAllOwnedChannels;

        public DeviceOwnershipViewModel()
        {
            // The array order is the order in which the children are added, from the owner name
            // label first to the release switch last.
            AddChildren(new UIFramework.ViewModel[]
            {
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel()
            });
        }

        [AssignableControl("OwnerName", "PRIRORA.SB_32_24.DeviceParameterId.OwnerName")]
        public LabelDisplayViewModel OwnerName
        {
            get { return ownerName; }
            private set { ownerName = value; }
        }

        [AssignableControl("LocalOwnership", "PRIRORA.SB_32_24.DeviceParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get { return localOwnership; }
            private set { localOwnership = value; }
        }

        /// <summary>
        /// As in the per-channel version, this switch has a parameter id with a .Switch suffix that
        /// differs from the LocalOwnership state id.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", "PRIRORA.SB_32_24.DeviceParameterId.LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get { return localOwnershipSwitch; }
            private set { localOwnershipSwitch = value; }
        }

        /// <summary>
        /// All three channel-wide switches take their ids from DeviceParameterId, while the
        /// per-channel ownership controls use AnalogueInputParameterId.
        /// </summary>
        [AssignableControl("OwnAllUnownedChannels", "PRIRORA.SB_32_24.DeviceParameterId.OwnAllUnownedChannels")]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels
        {
            get { return ownAllUnownedChannels; }
            private set { ownAllUnownedChannels = value; }
        }

        [AssignableControl("OwnOrTakeAllChannels", "PRIRORA.SB_32_24.DeviceParameterId.OwnOrTakeAllChannels")]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels
        {
            get { return ownOrTakeAllChannels; }
            private set { ownOrTakeAllChannels = value; }
        }

        [AssignableControl("ReleaseAllOwnedChannels", "PRIRORA.SB_32_24.DeviceParameterId.ReleaseAllOwnedChannels")]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels
        {
            get { return releaseAllOwnedChannels; }
            private set { releaseAllOwnedChannels = value; }
        }
    }
}
