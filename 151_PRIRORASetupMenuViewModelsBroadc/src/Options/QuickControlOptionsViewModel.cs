/*
 * Exposes a single switch that controls whether the detail view shows path names. It is registered
 * as the only child and is bound to the "QuickControlOptions.ShowPathName" key in the given scope.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class QuickControlOptionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel _detailViewShowPathName;

        public QuickControlOptionsViewModel()
        {
            AddChildren(
                _detailViewShowPathName = new LedSwitchAssignerControlViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel DetailViewShowPathName
        {
            get { return _detailViewShowPathName; }
        }

        #region ILoadsInAssignerScope Members

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The key is written in full here rather than prefixed through an extended scope. Its
            // last part, "ShowPathName", differs from the property name.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        {DetailViewShowPathName, "QuickControlOptions.ShowPathName"},
                    }
                );
        }

        #endregion
    }
}
