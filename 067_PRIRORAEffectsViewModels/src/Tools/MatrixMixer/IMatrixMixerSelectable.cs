/*
 * Gives matrix mixer items a Select control, typed as a LED switch assigner view model.
 */
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    public interface IMatrixMixerSelectable
    {
        LedSwitchAssignerControlViewModel Select { get; }
    }
}
