/*
 * Groups the ownership controls of one digital input channel: an owner name display, a local
 * ownership state control over OwnershipState values, and a local ownership switch. Each is
 * created once in the constructor and registered as a child. Its attribute links it to a
 * DigitalInputParameterId name.
 */
using System.ComponentModel;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class DigitalInputChannelOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
    {
        public DigitalInputChannelOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(
                    ),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AssignableControl("OwnerName", "PRIRORA.SB_32_24.DigitalInputParameterId.OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set;}

        [AssignableControl("LocalOwnership", "PRIRORA.SB_32_24.DigitalInputParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [AssignableControl("LocalOwnershipSwitch", "PRIRORA.SB_32_24.DigitalInputParameterId.LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
