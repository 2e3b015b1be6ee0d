/*
 * Holds the gain controls for an input channel's line mode: a display-string label and a line gain
 * value built from the clip-flag source passed in. Both are registered as children of this
 * container.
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
    [ScopeNamePrefix("Line.")]
    public class InputChannelLineVm : ContainerViewModel, IChannelGainVm
    {
        public InputChannelLineVm(IHasCompensationSignalClipFlags signalClipFlags)
        {
            GainLabel = new ValueDisplayStringViewModel();
            // Kept in a concretely typed local because Gain is exposed only as
            // ISelectableRealValue, and the ViewModel children array cannot take that interface
            // without a cast.
            var gain = new LineGainValueViewModel(signalClipFlags);
            Gain = gain;
            AddChildren(new ViewModel[]
            {
                GainLabel,
                gain
            });
        }

        [ResourceHelperPlugin("GainLabel", "LineGain")]
        public ValueDisplayStringViewModel GainLabel { get; private set; }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain { get; private set; }
    }
}
