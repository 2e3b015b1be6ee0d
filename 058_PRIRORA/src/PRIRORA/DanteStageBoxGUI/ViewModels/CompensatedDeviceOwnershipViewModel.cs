/*
 * View model for device-level ownership. It creates an owner-name label, an ownership-state enum
 * control and an LED switch, and registers all three as container children. Each is tagged with a
 * compensated-device control name, and with private setters the instances stay fixed after
 * construction.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
	public sealed class CompensatedDeviceOwnershipViewModel : ContainerViewModel, IOwnership
	{
		public CompensatedDeviceOwnershipViewModel()
		{
			AddChildren(OwnerName = new LabelDisplayViewModel());
			AddChildren(LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>());
			AddChildren(LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
		}

		[AssignableCompensatedDeviceControlAttribute("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[AssignableCompensatedDeviceControlAttribute("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// Unlike the other two properties, this one gives its attribute a second name,
		/// LocalOwnership.Switch.
		/// </summary>
		[AssignableCompensatedDeviceControlAttribute("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
	}
}
