/*
 * A graphic EQ with a required active-band limit that fills the base's null DspUsage with a new
 * child display.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.Effects.ViewModels.EQ
{
    public sealed class MEQViewModel : GraphicEQViewModel
    {
        #region Constructor

        public MEQViewModel(EffectsRackType effectsRackType, int maxActiveBands) 
            : base(effectsRackType, maxActiveBands)
        {
            AddChildren(DspUsage = new DspUsageViewModel());
        }

        #endregion
    }
}
