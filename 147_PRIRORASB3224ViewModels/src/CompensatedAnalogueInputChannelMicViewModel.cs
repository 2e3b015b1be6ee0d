/*
 * Models a compensated analogue input's mic stage: a phantom power switch, a gain label and a gain
 * value that receives the channel's compensation clip flags. All three are created once in the
 * constructor, registered as children and exposed through properties that only this class can set,
 * bound by the assigner attributes.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Mic.")]
    public class CompensatedAnalogueInputChannelMicViewModel :
        ContainerViewModel, IChannelGainVm, IHasPhantomPower
    {
        #region Construction
    
        /// <summary>
        /// Children are added in the order phantom power, label, gain; the gain assignment is cast
        /// back from ISelectableRealValue to its concrete mic gain type before being passed.
        /// </summary>
        public CompensatedAnalogueInputChannelMicViewModel(IHasCompensationSignalClipFlags signalClipFlags) =>
            AddChildren(
                PhantomPower = new LedSwitchAssignerControlViewModel(),
                GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new CompensatedMicGainValueViewModel(signalClipFlags)) as CompensatedMicGainValueViewModel
            );
    
        #endregion
    
        #region Data
    
        private LedSwitchAssignerControlViewModel _phantomPower;
        private ValueDisplayStringViewModel _gainLabel;
        private ISelectableRealValue _gain;
    
        #endregion
    
        #region Properties
    
        /// <summary>
        /// Gain carries no parameter id of its own, unlike the label and phantom power controls.
        /// </summary>
        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain
        {
            get => _gain;
            private set => _gain = value;
        }
    
        [AssignableControl("GainLabel", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.MicGain")]
        public ValueDisplayStringViewModel GainLabel
        {
            get => _gainLabel;
            private set => _gainLabel = value;
        }
    
        [AssignableControl("PhantomPower", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.PhantomPower")]
        public LedSwitchAssignerControlViewModel PhantomPower
        {
            get => _phantomPower;
            private set => _phantomPower = value;
        }
    
        #endregion
    }
}
