/*
 * View model for the mic input of a compensated channel. It creates phantom-power and limiter-in
 * switches, a limiter-active LED, a gain label and a gain value, and registers each as a container
 * child under the Mic. scope prefix. The gain value receives the clip flags passed to the
 * constructor, in the same way as the line input.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
	[ScopeNamePrefix("Mic.")]
	public class CompensatedInputChannelMicVm : ContainerViewModel, IChannelGainVm, IHasPhantomPower, IHasLimiter
	{
        /// <summary>
        /// signalClipFlags is forwarded only to the gain value; the other controls do not receive
        /// it.
        /// </summary>
        public CompensatedInputChannelMicVm(IHasCompensationSignalClipFlags signalClipFlags)
		{
			AddChildren(PhantomPower = new LedSwitchAssignerControlViewModel());
			AddChildren(LimiterIn = new LedSwitchAssignerControlViewModel());
			AddChildren(LimiterActive = new LedAssignerControlViewModel());
			AddChildren(GainLabel = new ValueDisplayStringViewModel());
			// The same instance is both exposed through the interface-typed Gain and registered as
			// a child.
			var gain = new CompensatedMicGainValueViewModel(signalClipFlags);
			Gain = gain;
			AddChildren(gain);
		}

		[AssignableComponent("Gain")]
		public ISelectableRealValue Gain { get; private set; }

		/// <summary>
		/// The second attribute name, MicGain, matches LineGain on the line input's label.
		/// </summary>
		[AssignableCompensatedAnalogueInputControlAttribute("GainLabel", "MicGain")]
		public ValueDisplayStringViewModel GainLabel { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("LimiterIn")]
		public LedSwitchAssignerControlViewModel LimiterIn { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("LimiterActive")]
		public LedAssignerControlViewModel LimiterActive { get; private set; }

		[AssignableCompensatedAnalogueInputControlAttribute("PhantomPower")]
		public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }
	}
}
