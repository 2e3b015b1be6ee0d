/*
 * Groups the ownership controls of a whole device: an owner name label, a local ownership state
 * with its LED switch, and six bulk switches that own all unowned, own or take all, or release all
 * owned items, once for channels and once for GPOs. The constructor creates all nine controls,
 * assigns them to properties whose setters are private, and passes them together to AddChildren,
 * so each property is set once, during construction. Each property carries a device-control
 * attribute giving the name it is assigned under.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;

// ReSharper disable once CheckNamespace
namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership,
        IHasOwnershipChannels, IHasOwnershipGpos
    {
        public DeviceOwnershipViewModel()
        {
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel(),
                OwnAllUnownedChannels = new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel(),
                OwnAllUnownedGpos =  new LedSwitchAssignerControlViewModel(),
                OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel(),
                ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel());
        }

        [AssignableDeviceControlAttribute("OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }
        
        [AssignableDeviceControlAttribute("LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }
        
        /// <summary>
        /// Unlike the other controls here, its attribute takes a second name string,
        /// "LocalOwnership.Switch", alongside its own name.
        /// </summary>
        [AssignableDeviceControlAttribute("LocalOwnershipSwitch", "LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

        /// <summary>
        /// The channel switches and the GPO switches below follow the same three-step pattern: own
        /// unowned, own or take, release owned.
        /// </summary>
        [AssignableDeviceControlAttribute("OwnAllUnownedChannels")]
        public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

        [AssignableDeviceControlAttribute("OwnOrTakeAllChannels")]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

        [AssignableDeviceControlAttribute("ReleaseAllOwnedChannels")]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

        [AssignableDeviceControlAttribute("OwnAllUnownedGpos")]
        public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

        [AssignableDeviceControlAttribute("OwnOrTakeAllGpos")]
        public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

        [AssignableDeviceControlAttribute("ReleaseAllOwnedGpos")]
        public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }
    }
}
