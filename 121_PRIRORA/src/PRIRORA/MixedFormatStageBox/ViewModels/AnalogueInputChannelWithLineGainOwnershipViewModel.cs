/*
 * Ownership part of a line-gain input channel. It holds an owner-name label, an enum control over
 * OwnershipState, and an LED switch. The constructor creates all three, sets them through private
 * setters, and registers them as children of this container, so the properties are never null
 * after construction.
 */
using System.ComponentModel;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.UIFramework.Assigner;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithLineAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	public sealed class AnalogueInputChannelWithLineGainOwnershipViewModel : ContainerViewModel, IOwnership, INotifyPropertyChanged
	{
		#region Construction

		public AnalogueInputChannelWithLineGainOwnershipViewModel()
		{
			// Each assignment inside the argument list sets the property and passes the same
			// object to AddChildren, so property and child stay the same instance.
			AddChildren(
				OwnerName = new LabelDisplayViewModel(),
				LocalOwnership = new EnumAssignerControlViewModel<OwnershipState>(),
				LocalOwnershipSwitch = new LedSwitchAssignerControlViewModel()
				);

		}

		#endregion

		#region public Properties
		[ControlInfo("OwnerName")]
		public LabelDisplayViewModel OwnerName { get; private set; }

		[ControlInfo("LocalOwnership")]
		public EnumAssignerControlViewModel<OwnershipState> LocalOwnership { get; private set; }

		[ControlInfo("LocalOwnershipSwitch", "LocalOwnership.Switch")]
		public LedSwitchAssignerControlViewModel LocalOwnershipSwitch { get; private set; }

		#endregion
	}
}
