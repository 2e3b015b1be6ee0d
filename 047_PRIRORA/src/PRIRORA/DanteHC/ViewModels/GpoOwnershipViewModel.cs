/*
 * Holds the ownership controls for a single GPIO output: an owner name label, an enum control for
 * the local ownership state and a switch for that same state. All three are created once in the
 * constructor, passed to AddChildren and exposed through private setters. Each carries an output
 * attribute, so its function name starts with "DanteHC.GpioOutput.".
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DanteHC.ViewModels.Annotations;

namespace PRIRORA.DanteHC.ViewModels
{
    public sealed class GpoOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
    {
        #region Fields

        private LabelDisplayViewModel _ownerName;
        private EnumAssignerControlViewModel<OwnershipState> _localOwnership;
        private LedSwitchAssignerControlViewModel _localOwnershipSwitch;

        #endregion

        public GpoOwnershipViewModel()
        {
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
        }

        /// <summary>
        /// Function "DanteHC.GpioOutput.OwnerName".
        /// </summary>
        [AssignableGpioOutputControl("OwnerName")]
        public LabelDisplayViewModel OwnerName
        {
            get { return _ownerName; }
            private set { _ownerName = value; }
        }

        /// <summary>
        /// Uses OwnershipState as its value type, and the function name is
        /// "DanteHC.GpioOutput.LocalOwnership".
        /// </summary>
        [AssignableGpioOutputControl("LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership
        {
            get { return _localOwnership; }
            private set { _localOwnership = value; }
        }

        /// <summary>
        /// The function is "DanteHC.GpioOutput.LocalOwnership.Switch", so this switch sits under
        /// the same function path as the enum control above, and not under its own control name.
        /// </summary>
        [AssignableGpioOutputControl("LocalOwnershipSwitch", "LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch
        {
            get { return _localOwnershipSwitch; }
            private set { _localOwnershipSwitch = value; }
        }
    }
}
