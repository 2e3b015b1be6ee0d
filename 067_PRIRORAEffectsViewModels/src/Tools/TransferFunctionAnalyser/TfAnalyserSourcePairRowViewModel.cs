/*
 * Represents one row of the leg matrix and owns one selector per leg. It marks the cell on its own
 * leg as not selectable, forwards cell clicks to the matrix together with its row index, and
 * lights at most one cell whenever the matrix refreshes it.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    public class TfAnalyserSourcePairRowViewModel
    {
        private readonly TfAnalyserSourcePairMatrixViewModel matrixVm;
        private readonly int index;
        private ReadOnlyObservableCollection<TfAnalyserSourcePairSelectionViewModel> selectors;

        public TfAnalyserSourcePairRowViewModel(int index, TfAnalyserSourcePairMatrixViewModel matrixVm, int numInputs)
        {
            // The index is set before the selectors are built because CreateSelector compares each
            // column with it.
            this.index = index;
            this.matrixVm = matrixVm;
            CreateSelectors(numInputs);
        }

        public int Index => index;

        public ReadOnlyObservableCollection<TfAnalyserSourcePairSelectionViewModel> Selectors
        {
            get => selectors;
            private set => selectors = value;
        }

        private void CreateSelectors(int numInputs)
        {
            Selectors = new ReadOnlyObservableCollection<TfAnalyserSourcePairSelectionViewModel>(
                            new ObservableCollection<TfAnalyserSourcePairSelectionViewModel>(
                                Enumerable.Range(0, numInputs).Select(CreateSelector)));
        }

        public void SelectInRow(int colIndex)
        {
            matrixVm.SelectInMatrix(Index, colIndex);
        }

        public void RefreshSelectionStates(int? selectedIndex = null)
        {
            foreach (var selector in Selectors)
            {
                // A null index matches no column, so every cell is cleared; an index of 3 lights
                // only cell 3.
                selector.IsSelected = (selector.Index == selectedIndex);
            }
        }

        private TfAnalyserSourcePairSelectionViewModel CreateSelector(int inputIndex)
        {
            // The cell whose column equals the row, such as cell 1 in row 1, is created with
            // IsSelectable false.
            var sel = new TfAnalyserSourcePairSelectionViewModel(this, inputIndex)
            {
                IsSelectable = (inputIndex != Index)
            };
            return sel;
        }
    }
}
