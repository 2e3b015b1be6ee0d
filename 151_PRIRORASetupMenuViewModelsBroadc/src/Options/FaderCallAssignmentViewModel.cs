/*
 * Holds two labelling view models for the master and focus fader paths, created with the names
 * "MasterFaderPath" and "FocusFaderPath" and a null second argument. It binds no controls of its
 * own. Loading into an assigner scope is passed entirely to the scoped children.
 */
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public sealed class FaderCallAssignmentViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private RegularityRegularLabellingViewModel _masterFaderPathViewModel;
        private RegularityRegularLabellingViewModel _focusFaderPathViewModel;

        public FaderCallAssignmentViewModel()
        {
            AddChildren
                (
                    MasterFaderPathViewModel = new RegularityRegularLabellingViewModel("MasterFaderPath", null),
                    FocusFaderPathViewModel = new RegularityRegularLabellingViewModel("FocusFaderPath", null)
                );
        }

        public RegularityRegularLabellingViewModel MasterFaderPathViewModel
        {
            get { return _masterFaderPathViewModel; }
            private set { _masterFaderPathViewModel = value; }
        }

        public RegularityRegularLabellingViewModel FocusFaderPathViewModel
        {
            get { return _focusFaderPathViewModel; }
            private set { _focusFaderPathViewModel = value; }
        }

        /// <summary>
        /// This only delegates to LoadAllScopedChildren, and there is no key table here.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);
        }
    }
}
