namespace PRIRORA.UIFramework.Assigner
{
    using System.Collections.Generic;
    using System.Linq;
    using NetworkTypes;
    using UtilsLib;

    /// <summary>
    /// A set of enum selections shown together as one button's choices (the channel view's AFL/PFL source pairs,
    /// 033; 094's multi enum selection buttons show it): every selection is a child, and the valid ones are offered,
    /// as MultiSwitchViewModel does for switches.
    /// </summary>
    public class MultiEnumSelectionViewModel : ViewModel, IHasEnumSelectionViewModels
    {
        private readonly IEnumerable<GenericEnumValueNameAssignerControlViewModel> allSelections;

        private IEnumerable<GenericEnumValueNameAssignerControlViewModel> validSelections;

        public MultiEnumSelectionViewModel(IEnumerable<GenericEnumValueNameAssignerControlViewModel> selections)
        {
            allSelections = selections.BuildReadOnlyObservableCollection();
            AddChildren(allSelections);

            foreach (var selection in allSelections)
            {
                selection.OutputValidityChanged += OnSelectionOutputValidityChanged;
            }

            UpdateSelections();
        }

        /// <summary>The selections whose output is valid, rebuilt whenever a selection's output validity changes.</summary>
        public IEnumerable<GenericEnumValueNameAssignerControlViewModel> EnumSelections
        {
            get { return validSelections; }

            private set
            {
                validSelections = value;
                OnPropertyChanged(() => EnumSelections);
            }
        }

        private void OnSelectionOutputValidityChanged(object sender, System.EventArgs e)
        {
            UpdateSelections();
        }

        private void UpdateSelections()
        {
            EnumSelections = allSelections.Where(selection => selection.OutputValid == OutputValidity.Valid).BuildReadOnlyObservableCollection();
        }
    }
}
