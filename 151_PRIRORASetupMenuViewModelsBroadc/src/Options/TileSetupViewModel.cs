/*
 * Holds three LED switches for tile options, added as children and bound to their named controls
 * in one call when loaded into an assigner scope.
 */
using System.Collections.Generic;

using static PRIRORA.AssignerLib.Assigner;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UIFramework;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class TileSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public TileSetupViewModel()
        {
            AddChildren(
                FocusLockStatus = new LedSwitchAssignerControlViewModel(),
                ScreenFollowSelectStatus = new LedSwitchAssignerControlViewModel(),
                EnableMuteGroupUserKeyToggle = new LedSwitchAssignerControlViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel FocusLockStatus { get; private set; }
        public LedSwitchAssignerControlViewModel ScreenFollowSelectStatus { get; private set; }
        public LedSwitchAssignerControlViewModel EnableMuteGroupUserKeyToggle { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The switches are the dictionary keys, so each must be a distinct instance; a
            // repeated key would throw in this initializer.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
            {
                {FocusLockStatus, "FocusLockMode"},
                {ScreenFollowSelectStatus, "ScreenFollowSelectCtrl"},
                {EnableMuteGroupUserKeyToggle, "EnableMuteGroupUserKeyToggle"},
            });
        }
    }
}
