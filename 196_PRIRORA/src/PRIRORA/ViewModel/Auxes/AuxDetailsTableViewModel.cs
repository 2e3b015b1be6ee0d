/*
 * Does the same job as the 12-strip column, but with 48 aux strips. It creates a details-range
 * label and AuxCount strip view models as children. LoadInScope extends the given scope with
 * namePrefix, binds the label, then gives each strip in turn the next Index from 1 to 48 before
 * loading it.
 */
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Auxes
{
    public class AuxDetailsTableViewModel : UIFramework.ViewModel, ILoadsInAssignerScope
    {

        #region Private Fields

        private LabelDisplayViewModel detailsRange;
        private ObservableCollection<AuxButtonControlViewModel> auxesViewModelList;
        private readonly string namePrefix;

        /// <summary>
        /// This constant controls both how many strips are built and the range of indices they load
        /// with.
        /// </summary>
        public const int AuxCount = 48;

        #endregion // Private Fields

        public AuxDetailsTableViewModel(string namePrefix)
        {
            this.namePrefix = namePrefix;

            base.AddChildren(new UIFramework.ViewModel[]
            {
                DetailsRange = new LabelDisplayViewModel()
            });

            // Only the number of elements Range yields matters, since each index is ignored when a
            // strip is created.
            base.AddChildren(AuxesViewModelList =
                new ObservableCollection<AuxButtonControlViewModel>(
                    System.Linq.Enumerable.Range(1, AuxCount).Select(index => new AuxButtonControlViewModel())));
        }
        

        #region Public Properties
        public LabelDisplayViewModel DetailsRange
        {
            get
            {
                return detailsRange;
            }
            private set
            {
                detailsRange = value;    
            }
        }        
        
        public ObservableCollection<AuxButtonControlViewModel> AuxesViewModelList
        {
            get
            {
                return auxesViewModelList;
            }
            private set
            {
                auxesViewModelList = value;
            }
        }
        #endregion     //Public Properties

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The prefixed scope covers the whole load and is disposed once the loop ends.
            using (AssignerScope xAssignerScope = assignerScope.Extend(namePrefix))
            {
                xAssignerScope.BuildAssignerControl(DetailsRange, "DetailsRange");

                int i = 1;
                foreach (AuxButtonControlViewModel button in AuxesViewModelList)
                {
                    // The Index is set before each strip loads. For example, the first strip gets
                    // 1 and the last gets 48.
                    xAssignerScope.Index = i;
                    button.LoadInScope(xAssignerScope);
                    ++i;
                }
            }
        }
    }
}
