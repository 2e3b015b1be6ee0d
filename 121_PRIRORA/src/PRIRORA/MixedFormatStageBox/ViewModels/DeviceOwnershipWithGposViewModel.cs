/*
 * Holds the ownership controls for a device with GPOs but no channels. These are the owner label,
 * the OwnershipState assigner and its switch, plus three LED switch assigners to own all unowned
 * GPOs, own or take all GPOs, and release all owned GPOs. Each is created once in the constructor,
 * and the private setters are not used after that.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class DeviceOwnershipWithGposViewModel : ContainerViewModel, IOwnership, IHasOwnershipGpos
	{
		public DeviceOwnershipWithGposViewModel ()
		{
			// The children are added in argument order, with the GPO switches after the three
			// ownership controls; each property is already set when AddChildren receives it.
			AddChildren (OwnerName = new LabelDisplayViewModel (), LocalOwnership = new EnumAssignerControlViewModel<OwnershipState> (), LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel (), OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel (), OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel (), ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel ());
		}

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

		/// <summary>
		/// The three GPO switches follow; each attribute key is the same as its property name.
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnAllUnownedGpos")]
		public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnOrTakeAllGpos")]
		public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("ReleaseAllOwnedGpos")]
		public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }
	}
}
