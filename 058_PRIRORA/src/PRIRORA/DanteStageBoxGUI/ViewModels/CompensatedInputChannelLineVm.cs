/*
 * View model for the line input of a compensated channel. It holds a gain label and a gain value
 * that is given the channel's clip flags, and registers both as container children under the Line.
 * scope prefix.
 */
using DanteStageBoxGUI.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.DanteStageBoxGUI.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class CompensatedInputChannelLineVm : ContainerViewModel, IChannelGainVm
    {
        public CompensatedInputChannelLineVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            AddChildren(GainLabel = new ValueDisplayStringViewModel());
            // The concrete gain is held in a local so the same instance is both exposed through
            // the ISelectableRealValue property and registered as a child.
            var gain = new CompensatedLineGainValueViewModel(signalClipFlags);
            Gain = gain;
            AddChildren(gain);
        }

        [AssignableCompensatedAnalogueInputControlAttribute("GainLabel", "LineGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }
}
