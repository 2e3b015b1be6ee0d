/*
 * Defines the ownership component for the device. It creates three controls: the owner's name, a
 * local ownership state typed as OwnershipState, and a switch for local ownership. Each control is
 * bound by its AssignableControl attribute.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class CompensatedDeviceOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public CompensatedDeviceOwnershipViewModel()
        {
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AssignableControl("OwnerName", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableControl("LocalOwnership", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// The parameter id for this switch extends the LocalOwnership id with a ".Switch" suffix.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", "PRIRORA.SB_32_24.CompensatedDeviceParameterId.LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
