/*
 * Groups the three controls for an input channel's ownership: a label for the owner name, an enum
 * control over OwnershipState, and an LED switch. Each is created once and registered as a child
 * in the constructor.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    public sealed class InputChannelOwnershipViewModel : ContainerViewModel, 
                                                         IOwnership
    {
        public InputChannelOwnershipViewModel()
        {
            // Each property is assigned inside the AddChildren argument list, so one instance is
            // both stored and registered. The private setters keep those references fixed
            // afterwards.
            AddChildren(OwnerName = new LabelDisplayViewModel(),
                        LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                        LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        [AssignableAnalogueInputControlAttribute(nameof(OwnerName))]
        public LabelDisplayViewModel OwnerName { get; private set; }

        [AssignableAnalogueInputControlAttribute(nameof(LocalOwnership))]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// The second argument puts this switch under the dotted key "LocalOwnership.Switch", next
        /// to the LocalOwnership control.
        /// </summary>
        [AssignableAnalogueInputControlAttribute(nameof(LocalOwnershipSwitch), "LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
    }
}
