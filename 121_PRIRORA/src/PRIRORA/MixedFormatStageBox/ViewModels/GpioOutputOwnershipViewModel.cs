/*
 * Holds the ownership controls of one owned GPIO output: a label for the owner's name, an enum
 * control for the local OwnershipState, and a switch for local ownership. The constructor creates
 * all three and adds them as children. They bind under the GPIO output prefix, so their keys sit
 * beside the output's "State" key.
 */
using System.Runtime.CompilerServices;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox.ViewModels.Annotations;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
    public sealed class GpioOutputOwnershipViewModel : ContainerViewModel, IOwnership
    {
        public GpioOutputOwnershipViewModel()
        {
            // Each property is assigned inside the AddChildren call, so the exposed instances are
            // the registered children.
            AddChildren(
                OwnerName = new LabelDisplayViewModel(),
                LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
                LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
            );
        }

        #region Ownership Data

        /// <summary>
        /// Uses the output attribute, so these bind under "PRIRORA.MixedFormatStageBox.GpioOutputParameterId.".
        /// </summary>
        [AssignableGpioOutputControl("OwnerName")]
        public LabelDisplayViewModel OwnerName { get; private set; }

        /// <summary>
        /// Binds as "PRIRORA.MixedFormatStageBox.GpioOutputParameterId.LocalOwnership", the stem
        /// that the switch's "LocalOwnership.Switch" key extends.
        /// </summary>
        [AssignableGpioOutputControl("LocalOwnership")]
        public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

        /// <summary>
        /// The function name differs from the control name: binds as
        /// "PRIRORA.MixedFormatStageBox.GpioOutputParameterId.LocalOwnership.Switch".
        /// </summary>
        [AssignableGpioOutputControl("LocalOwnershipSwitch", "LocalOwnership.Switch")]
        public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
        #endregion
    }
}
