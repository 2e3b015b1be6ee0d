/*
 * Groups three child controls for device ownership: a label for the owner name, an assigner over
 * OwnershipState values and an LED switch assigner, each tagged with a
 * DeviceFunctionAssignableControl key.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class DeviceOwnershipViewModel : ContainerViewModel, IOwnership
	{
		public DeviceOwnershipViewModel ()
		{
			// Each property is assigned inside the argument list, so it is already set when
			// AddChildren runs, and the children are added in argument order.
			AddChildren (OwnerName = new LabelDisplayViewModel (), LocalOwnership = new EnumAssignerControlViewModel<OwnershipState> (), LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel ());
		}

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// Only the switch passes a second string, "LocalOwnership.Switch", besides its own key.
		/// </summary>
		[global::MixedFormatStageBox.ViewModels.DeviceFunctionAssignableControl ("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
	}
}
