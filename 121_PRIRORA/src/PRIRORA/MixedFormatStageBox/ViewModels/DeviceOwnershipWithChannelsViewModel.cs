/*
 * Holds the ownership controls for a device with channels but no GPOs. These are the owner label,
 * the OwnershipState assigner and its switch, plus three LED switch assigners to own all unowned
 * channels, own or take all channels, and release all owned channels. All six are created in the
 * constructor and are not reassigned afterwards.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class DeviceOwnershipWithChannelsViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels
	{
		public DeviceOwnershipWithChannelsViewModel ()
		{
			// The children are added in argument order, with the channel switches after the three
			// ownership controls; each property is set inside the call before AddChildren uses it.
			AddChildren (OwnerName = new LabelDisplayViewModel (), LocalOwnership = new EnumAssignerControlViewModel<OwnershipState> (), LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel (), OwnAllUnownedChannels	= new LedSwitchAssignerControlViewModel (), OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel (), ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel ());
		}

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// Only this control carries a second key string, "LocalOwnership.Switch".
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnAllUnownedChannels")]
		public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnOrTakeAllChannels")]
		public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("ReleaseAllOwnedChannels")]
		public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }
	}
}
