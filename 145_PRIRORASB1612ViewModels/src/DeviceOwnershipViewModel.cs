using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>
    /// The SB 16.12's own ownership: its local ownership state (DeviceParameterId.LocalOwnership). The box has no
    /// owner name parameter and no switch function of its own, so those two controls join no function.
    /// </summary>
    public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public DeviceOwnershipViewModel()
        {
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AssignableControl("OwnerName", null)]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableControl("LocalOwnership", "PRIRORA.SB_16_12.DeviceParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableControl("LocalOwnershipSwitch", null)]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
