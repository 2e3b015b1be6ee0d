/*
 * Holds the controls for an input channel's mic mode: audition, phantom power and limiter
 * switches, a limiter-active LED, a gain label and a mic gain value built from the supplied
 * clip-flag source. The constructor creates each control first and then registers all six as
 * children in one AddChildren call, so every property is already set when it is added.
 */
using DanteStageBoxGUI.ViewModels;
using ResourceHelperPlugin = DanteStageBoxGUI.ViewModels.AssignableAnalogueInputControlAttribute;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Mic.")]
    public class InputChannelMicVm : ContainerViewModel, IChannelGainVm, IHasAudition, IHasPhantomPower, IHasLimiter
    {
        public InputChannelMicVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            Audition = new LedSwitchAssignerControlViewModel();
            PhantomPower = new LedSwitchAssignerControlViewModel();
            LimiterIn = new LedSwitchAssignerControlViewModel();
            LimiterActive = new LedAssignerControlViewModel();
            GainLabel = new ValueDisplayStringViewModel();
            // Kept in a concretely typed local because Gain is exposed only as
            // ISelectableRealValue, and the ViewModel children array cannot take that interface
            // without a cast.
            var gain = new MicGainValueViewModel(signalClipFlags);
            Gain = gain;
            AddChildren(new ViewModel[]
            {
                Audition,
                PhantomPower,
                LimiterIn,
                LimiterActive,
                GainLabel,
                gain
            });
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }

        [ResourceHelperPlugin("GainLabel", "MicGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [ResourceHelperPlugin("LimiterIn")]
        public LedSwitchAssignerControlViewModel LimiterIn { get; private set; }

        /// <summary>
        /// Unlike the three switches in this class, this is a plain LED control with no switch.
        /// </summary>
        [ResourceHelperPlugin("LimiterActive")]
        public LedAssignerControlViewModel LimiterActive { get; private set; }

        [ResourceHelperPlugin("PhantomPower")]
        public LedSwitchAssignerControlViewModel PhantomPower { get; private set; }

        [ResourceHelperPlugin("Audition", "Audition.Momentary")]
        public LedSwitchAssignerControlViewModel Audition { get; private set; }
    }
}
