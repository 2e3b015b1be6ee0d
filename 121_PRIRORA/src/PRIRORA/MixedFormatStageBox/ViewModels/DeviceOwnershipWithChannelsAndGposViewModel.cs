/*
 * Holds the ownership controls for a device that has both channels and GPOs. Beside the owner
 * label, the OwnershipState assigner and its switch, it adds six LED switch assigners: one each to
 * own all unowned, own or take all, and release all owned, for channels and then for GPOs. The
 * constructor creates all nine children once. This class never uses the private setters again, so
 * the references stay fixed for the object's life.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class DeviceOwnershipWithChannelsAndGposViewModel : ContainerViewModel, IOwnership, IHasOwnershipChannels, IHasOwnershipGpos
	{
		public DeviceOwnershipWithChannelsAndGposViewModel ()
		{
			// The nine controls become children in argument order: the three ownership controls,
			// then the three channel switches, then the three GPO switches; each property is set
			// before AddChildren receives it.
			AddChildren (OwnerName = new LabelDisplayViewModel (), LocalOwnership = new EnumAssignerControlViewModel<OwnershipState> (), LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel (), OwnAllUnownedChannels	= new LedSwitchAssignerControlViewModel (), OwnOrTakeAllChannels = new LedSwitchAssignerControlViewModel (), ReleaseAllOwnedChannels = new LedSwitchAssignerControlViewModel (), OwnAllUnownedGpos = new LedSwitchAssignerControlViewModel (), OwnOrTakeAllGpos = new LedSwitchAssignerControlViewModel (), ReleaseAllOwnedGpos = new LedSwitchAssignerControlViewModel ());
		}

		/// <summary>
		/// global:: makes the attribute resolve from the root namespace; without it,
		/// MixedFormatStageBox would first match PRIRORA.MixedFormatStageBox from inside this
		/// namespace.
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// As in the other ownership view models, only this switch adds the second string
		/// "LocalOwnership.Switch" to its key.
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

		/// <summary>
		/// From here on, each attribute key is the same as its property name.
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnAllUnownedChannels")]
		public LedSwitchAssignerControlViewModel OwnAllUnownedChannels { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnOrTakeAllChannels")]
		public LedSwitchAssignerControlViewModel OwnOrTakeAllChannels { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("ReleaseAllOwnedChannels")]
		public LedSwitchAssignerControlViewModel ReleaseAllOwnedChannels { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnAllUnownedGpos")]
		public LedSwitchAssignerControlViewModel OwnAllUnownedGpos { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnOrTakeAllGpos")]
		public LedSwitchAssignerControlViewModel OwnOrTakeAllGpos { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("ReleaseAllOwnedGpos")]
		public LedSwitchAssignerControlViewModel ReleaseAllOwnedGpos { get; private set; }
	}
}
