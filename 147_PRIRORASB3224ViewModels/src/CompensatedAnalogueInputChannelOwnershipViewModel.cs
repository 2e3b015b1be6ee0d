/*
 * Models ownership for a compensated analogue input: an owner name display, an enum control
 * holding the local OwnershipState, and an LED switch for local ownership, each created once in
 * the constructor and registered as a child. The properties are settable only inside the class, so
 * outside code can read these controls but cannot replace them.
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    public sealed class CompensatedAnalogueInputChannelOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
    {
        #region Construction

        public CompensatedAnalogueInputChannelOwnershipViewModel() => AddChildren(
            OwnerName = new LabelDisplayViewModel(),
            LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
            LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());

        #endregion

        #region Data

        private LabelDisplayViewModel _ownerName;
        private EnumAssignerControlViewModel<OwnershipState> _localOwnership;
        private LedSwitchAssignerControlViewModel _localOwnershipSwitch;

        #endregion

        #region Properties

        [AssignableControl("OwnerName", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.OwnerName")]
        public LabelDisplayViewModel OwnerName
        {
            get => _ownerName;
            private set => _ownerName = value;
        }

        /// <summary>
        /// State and switch are separate controls with their own parameter ids; the switch id is
        /// the state id with a .Switch suffix.
        /// </summary>
        [AssignableControl("LocalOwnership", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get => _localOwnership;
            private set => _localOwnership = value;
        }

        [AssignableControl("LocalOwnershipSwitch", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get => _localOwnershipSwitch;
            private set => _localOwnershipSwitch = value;
        }

        #endregion
    }
}
