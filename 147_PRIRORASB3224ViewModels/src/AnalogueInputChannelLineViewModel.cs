/*
 * Builds the line-input gain section of an analogue input channel: a gain label and a line gain
 * value. The constructor creates both and registers them as children in one call. The gain value
 * is exposed through the ISelectableRealValue interface, and the concrete object is held only long
 * enough to register it.
 */
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;
using PRIRORA.UtilsLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class AnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        private ValueDisplayStringViewModel gainLabel;
        private ISelectableRealValue gain;

        public AnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            // The assert checks the clip flags before they are handed to the line gain value,
            // which is the only place they go.
            PriroraAssert.Assert(signalClipFlags != null);

            GainLabel = new ValueDisplayStringViewModel();
            var lineGain = new LineGainValueViewModel(signalClipFlags);
            Gain = lineGain;

            AddChildren(new UIFramework.ViewModel[]
            {
                GainLabel,
                lineGain
            });
        }

        [AssignableControl("GainLabel", "PRIRORA.SB_32_24.AnalogueInputParameterId.LineGain")]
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
