/*
 * Groups the ownership display and controls of one digital input channel into a child container:
 * the constructor creates an owner label, an ownership-state enum control and an LED switch, and
 * registers all three as children in one call.
 */
using MixedFormatStageBox.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using ProjectAttribute = global::MixedFormatStageBox.ViewModels.DigitalInputAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class DigitalInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public DigitalInputChannelOwnershipViewModel()
        {
            // Each property is assigned inside the AddChildren argument list, so the property and
            // the registered child are the same instance; the private setters keep them fixed
            // after construction.
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
            );
        }

        [ProjectAttribute(@"OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [ProjectAttribute(@"LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        [ProjectAttribute(@"LocalOwnershipSwitch", @"LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
