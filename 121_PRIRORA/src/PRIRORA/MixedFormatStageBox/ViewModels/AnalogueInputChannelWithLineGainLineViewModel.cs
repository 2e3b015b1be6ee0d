/*
 * Line-gain part of a line-input channel. Its constructor creates a gain label and a selectable
 * gain, registers both as children, and sets the two properties. Their private setters are not
 * called anywhere else in this class.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using ControlInfo = global::MixedFormatStageBox.ViewModels.AnalogueInputWithLineAssignableControlAttribute;

namespace PRIRORA.MixedFormatStageBox.ViewModels
{
	[ScopeNamePrefix("Line.")]
	public class AnalogueInputChannelWithLineGainLineViewModel : ContainerViewModel, IChannelGainVm
	{
		private ValueDisplayStringViewModel gainLabel;
		private ISelectableRealValue gain;

		public AnalogueInputChannelWithLineGainLineViewModel()
		{
			// Gain is typed as the interface, so the new object is cast back to its concrete type
			// for AddChildren. This cast of a freshly created instance cannot yield null.
			AddChildren(
				GainLabel = new ValueDisplayStringViewModel(),
				(Gain = new AnalogueInputChannelWithLineGainLineGainViewModel()) as AnalogueInputChannelWithLineGainLineGainViewModel
				);

		}

		[ControlInfo("GainLabel", "LineGain")]
		public ValueDisplayStringViewModel GainLabel
		{
			get { return gainLabel; }
			private set { gainLabel = value; }
		}

		[AssignableComponent("Gain")]
		public ISelectableRealValue Gain
		{
			get { return gain; }
			private set { gain = value; }
		}
	}
}
