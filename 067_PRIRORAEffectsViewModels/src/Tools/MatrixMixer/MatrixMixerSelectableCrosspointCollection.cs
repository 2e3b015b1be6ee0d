/*
 * Groups one input's select switch with that input's row of displayed crosspoints.
 * MatrixMixerViewModel builds one of these for each input and passes the input's select switch and
 * a new collection of crosspoints, one for each displayed output.
 */
using System.Collections.ObjectModel;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools.MatrixMixer
{
    public class MatrixMixerSelectableCrosspointCollection : IMatrixMixerSelectable
    {
        private readonly LedSwitchAssignerControlViewModel select;
        private readonly ObservableCollection<MatrixMixerDisplayedCrosspoint> crosspoints;

        public MatrixMixerSelectableCrosspointCollection(LedSwitchAssignerControlViewModel select, ObservableCollection<MatrixMixerDisplayedCrosspoint> crosspoints)
        {
            this.select = select;
            this.crosspoints = crosspoints;
        }

        public LedSwitchAssignerControlViewModel Select { get { return select; } }

        public ObservableCollection<MatrixMixerDisplayedCrosspoint> Crosspoints { get { return crosspoints; } }
    }
}
