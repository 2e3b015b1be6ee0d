/*
 * Represents one cell of the leg matrix, holding its column index, a select command, and the
 * IsSelectable and IsSelected flags that a view can bind to. Each flag raises PropertyChanged only
 * when its value really changes.
 */
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.UIFramework;

namespace PRIRORA.Effects.ViewModels.Tools.TransferFunctionAnalyser
{
    public class TfAnalyserSourcePairSelectionViewModel : ViewModel
    {
        private readonly TfAnalyserSourcePairRowViewModel rowVm;
        private readonly int index;
        private ICommand selectCmd;
        private bool isSelectable;
        private bool isSelected;

        public TfAnalyserSourcePairSelectionViewModel(TfAnalyserSourcePairRowViewModel row, int index)
        {
            rowVm = row;
            this.index = index;
            CreateSelectCmd();
        }

        public int Index => index;

        public ICommand SelectCmd
        {
            get => selectCmd;
            private set => selectCmd = value;
        }

        /// <summary>
        /// Set by the row when the cell is created, and false only for the cell whose column equals
        /// its row.
        /// </summary>
        public bool IsSelectable
        {
            get => isSelectable;
            set
            {
                if (isSelectable != value)
                {
                    isSelectable = value;
                    OnPropertyChanged(nameof(IsSelectable));
                }
            }
        }

        public bool IsSelected
        {
            get => isSelected;
            set
            {
                if (isSelected != value)
                {
                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }
        }
        
        private void CreateSelectCmd()
        {
            SelectCmd = new SimpleCommand
            {
                ExecuteDelegate = OnSelected
            };
        }

        /// <summary>
        /// The click is passed up as SelectInRow with this column and then on to the matrix;
        /// IsSelected is not set here but later, when the matrix refreshes its rows after the
        /// control reports the new index back.
        /// </summary>
        private void OnSelected(object obj)
        {
            rowVm.SelectInRow(Index);
        }
    }
}
