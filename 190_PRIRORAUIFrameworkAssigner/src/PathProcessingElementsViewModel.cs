using System.Collections.Generic;

namespace PRIRORA.UIFramework.Assigner
{
    /// <summary>
    /// A path's processing elements on the channel details' Eyeconix page (033's misc bus controls; 031's processing
    /// order view shows it): the order of its processing elements, which the path's config lock locks, and whether
    /// the elements may be edited.
    /// </summary>
    public class PathProcessingElementsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private bool editLocked;

        public PathProcessingElementsViewModel()
        {
            AddChildren(ProcessOrder = new PathProcessingOrderViewModel());
        }

        public PathProcessingOrderViewModel ProcessOrder { get; private set; }

        /// <summary>True while the path's config lock forbids editing its processing elements.</summary>
        public bool EditLocked
        {
            get { return editLocked; }
            private set
            {
                if (editLocked == value)
                {
                    return;
                }

                editLocked = value;
                OnPropertyChanged("EditLocked");
            }
        }

        public void UpdateEditLockState(bool locked)
        {
            EditLocked = locked;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { ProcessOrder, "ProcessOrder" },
            });
        }
    }
}
