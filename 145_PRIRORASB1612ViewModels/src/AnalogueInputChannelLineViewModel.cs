using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_16_12.ViewModels
{
    /// <summary>An analogue input's line gain, and its value as text.</summary>
    [ScopeNamePrefix("Line.")]
    public class AnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        public AnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags)
        {
            var gain = new LineGainValueViewModel(signalClipFlags);
            Gain = gain;
            AddChildren(gain, GainLabel = new ValueDisplayStringViewModel());
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }

        [AssignableControl("GainLabel", "PRIRORA.SB_16_12.AnalogueInputParameterId.LineGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }
    }
}
