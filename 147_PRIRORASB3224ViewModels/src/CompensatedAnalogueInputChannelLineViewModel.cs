/*
 * Models a compensated analogue input's line gain: a gain value tied to the channel's compensation
 * clip flags and a text label for it, both registered as children when constructed.
 */
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels.Interfaces;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework.Assigner.Annotations;

namespace PRIRORA.SB_32_24.ViewModels
{
    [ScopeNamePrefix("Line.")]
    public class CompensatedAnalogueInputChannelLineViewModel : ContainerViewModel, IChannelGainVm
    {
        #region Construction

        /// <summary>
        /// The assignment expression has the interface type of Gain, so the as-cast hands
        /// AddChildren the concrete line gain model just created; the same signalClipFlags object
        /// passed in is given to that model.
        /// </summary>
        public CompensatedAnalogueInputChannelLineViewModel(IHasCompensationSignalClipFlags signalClipFlags) =>
            AddChildren(GainLabel = new ValueDisplayStringViewModel(),
                (Gain = new CompensatedLineGainValueViewModel(signalClipFlags)) as CompensatedLineGainValueViewModel);

        #endregion

        #region Data

        private ValueDisplayStringViewModel _gainLabel;
        private ISelectableRealValue _gain;

        #endregion

        #region Properties

        [AssignableControl("GainLabel", "PRIRORA.SB_32_24.CompensatedAnalogueInputParameterId.LineGain")]
        public ValueDisplayStringViewModel GainLabel
        {
            get => _gainLabel;
            private set => _gainLabel = value;
        }

        [AssignableComponent("Gain")]
        public ISelectableRealValue Gain
        {
            get => _gain;
            private set => _gain = value;
        }

        #endregion
    }
}
