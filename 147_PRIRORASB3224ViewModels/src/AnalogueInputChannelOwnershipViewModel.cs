/*
 * Holds the ownership controls for one analogue input channel: the owner's name label, the local
 * ownership state as an OwnershipState enum control, and a local ownership switch. Each control is
 * created inside the AddChildren array initializer and assigned to its property in the same
 * expression. The property is set at the moment its child is registered, so no control exists
 * without being a child.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class AnalogueInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
    {
        private LabelDisplayViewModel ownerName;
        private EnumAssignerControlViewModel<OwnershipState> localOwnership;
        private LedSwitchAssignerControlViewModel localOwnershipSwitch;

        public AnalogueInputChannelOwnershipViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
            {
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
            });
        }

        [AssignableControl("OwnerName", "PRIRORA.SB_32_24.AnalogueInputParameterId.OwnerName")]
        public LabelDisplayViewModel OwnerName
        {
            get { return ownerName; }
            private set { ownerName = value; }
        }

        [AssignableControl("LocalOwnership", "PRIRORA.SB_32_24.AnalogueInputParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get { return localOwnership; }
            private set { localOwnership = value; }
        }

        /// <summary>
        /// The switch has its own parameter id with a .Switch suffix, separate from the
        /// LocalOwnership state id above, so the switch and the state control carry different
        /// parameter ids.
        /// </summary>
        [AssignableControl("LocalOwnershipSwitch", "PRIRORA.SB_32_24.AnalogueInputParameterId.LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get { return localOwnershipSwitch; }
            private set { localOwnershipSwitch = value; }
        }
    }
}
