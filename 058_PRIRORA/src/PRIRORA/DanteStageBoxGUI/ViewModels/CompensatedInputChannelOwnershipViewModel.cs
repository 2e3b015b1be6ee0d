/*
 * View model for per-channel ownership on a compensated analogue input. It creates an owner-name
 * label, an ownership-state enum control and an LED switch, and registers all three as container
 * children. Its structure matches the device-level ownership view model, but each property is
 * tagged with AssignableCompensatedAnalogueInputControlAttribute instead of the device control
 * attribute.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
	public sealed class CompensatedInputChannelOwnershipViewModel : ContainerViewModel, IOwnership
	{
		public CompensatedInputChannelOwnershipViewModel()
		{
			AddChildren(OwnerName = new LabelDisplayViewModel());
			AddChildren(LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>());
			AddChildren(LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel());
		}

		[AssignableCompensatedAnalogueInputControlAttribute("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		/// <summary>
		/// Only this property gives its attribute a second name, LocalOwnership.Switch.
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }
	}
}
