/*
 * Groups the single "SelectOutputMutes" switch with the mute entries of the displayed outputs.
 * MatrixMixerViewModel builds exactly one of these and passes a collection with one mute entry for
 * each displayed output.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    public class MatrixMixerSelectableOutputMutes : IMatrixMixerSelectable
    {
        private readonly LedSwitchAssignerControlViewModel select;
        private readonly ObservableCollection<MatrixMixerDisplayedOutputMute> mutes;

        public MatrixMixerSelectableOutputMutes(LedSwitchAssignerControlViewModel select, ObservableCollection<MatrixMixerDisplayedOutputMute> mutes)
        {
            this.select = select;
            this.mutes = mutes;
        }

        public LedSwitchAssignerControlViewModel Select { get { return select; } }

        public ObservableCollection<MatrixMixerDisplayedOutputMute> Mutes { get { return mutes; } }
    }
}
