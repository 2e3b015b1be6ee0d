/*
 * Represents one row of a reassign matrix, with a leg selection control sized to the column count,
 * a row label and an input row index. The control is added as a child at construction and is built
 * in an assigner scope when LoadInScope runs.
 */
using PRIRORA.AssignerLib;
using PRIRORA.UIFramework;

namespace PRIRORA.UIFramework.Assigner
{
    public class ReassignMatrixRowViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        #region Constructors

        public ReassignMatrixRowViewModel(int numColumns)
        {
            // The label starts empty; only code in the same assembly can change it, and each
            // change is announced.
            this._rowLabel = string.Empty;
            this.AddChildren(new ViewModel[]
            {
                LegSelectionControl = new InputLegSelectionControlViewModel(numColumns)
            });
        }
        #endregion

        #region Properties
        public InputLegSelectionControlViewModel LegSelectionControl
        {
            get => _legSelectionControl;
            private set => _legSelectionControl = value;
        }

        public int InputRowindex
        {
            get => _inputRowIndex;
            // Unlike RowLabel, setting the index raises no change notification.
            set => _inputRowIndex = value;
        }

        public string RowLabel
        {
            get => _rowLabel;
            internal set
            {
                _rowLabel = value;
                OnPropertyChanged("RowLabel");
            }
        }
        #endregion

        #region ILoadsInAssignerScope
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The leg selector is built in the given scope under the name InputLegSelector.
            this.LegSelectionControl.BuildAssignerControl(assignerScope, "InputLegSelector");
        }

        #endregion
        
        #region Fields
        private InputLegSelectionControlViewModel _legSelectionControl;
        private int _inputRowIndex;
        private string _rowLabel;
        #endregion
    }
}
