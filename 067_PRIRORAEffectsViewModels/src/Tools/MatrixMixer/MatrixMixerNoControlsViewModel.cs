/*
 * Carries only the effect type and a fixed user message for an effect whose controls are managed
 * from the main screen, so it binds no assigner controls.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MatrixMixerNoControlsViewModel : ViewModel
    {
        private readonly EffectsRackType type;

        public MatrixMixerNoControlsViewModel(EffectsRackType type)
        {
            this.type = type;
        }

        public EffectsRackType EffectType { get { return type; } }

        public static string UserInfo { get { return "Controls for this effect are managed from the main screen"; } }
    }
}
