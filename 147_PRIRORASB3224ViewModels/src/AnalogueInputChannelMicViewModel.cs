/*
 * Builds the microphone-input section of an analogue input channel: a phantom power switch, a gain
 * label and a mic gain value. The constructor creates them and registers them as children in that
 * order. Apart from the phantom power switch, it has the same shape as the line-input view model.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Mic.")]
    public class AnalogueInputChannelMicViewModel : ContainerViewModel, IChannelGainVm, IHasPhantomPower
    {
        private ISelectableRealValue gain;
        private ValueDisplayStringViewModel gainLabel;
        private LedSwitchAssignerControlViewModel phantomPower;

        public AnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            PriroraAssert.Assert(signalClipFlags != null);

            PhantomPower = new LedSwitchAssignerControlViewModel();
            GainLabel = new ValueDisplayStringViewModel();
            // The local keeps the concrete MicGainValueViewModel for the UIFramework.ViewModel[]
            // array. Gain is typed as the ISelectableRealValue interface, which does not convert
            // implicitly to a class type, so it could not go into that array directly.
            var micGain = new MicGainValueViewModel(signalClipFlags);
            Gain = micGain;

            AddChildren(new UIFramework.ViewModel[]
            {
                PhantomPower,
                GainLabel,
                micGain
            });
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain
        {
            get { return gain; }
            private set { gain = value; }
        }

        [AssignableControl("GainLabel", "PRIRORA.SB_32_24.AnalogueInputParameterId.MicGain")]
        public ValueDisplayStringViewModel GainLabel
        {
            get { return gainLabel; }
            private set { gainLabel = value; }
        }

        [AssignableControl("PhantomPower", "PRIRORA.SB_32_24.AnalogueInputParameterId.PhantomPower")]
        public LedSwitchAssignerControlViewModel PhantomPower
        {
            get { return phantomPower; }
            private set { phantomPower = value; }
        }
    }
}
