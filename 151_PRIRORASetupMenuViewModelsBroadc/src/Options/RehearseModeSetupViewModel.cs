/*
 * Exposes five LED switches for rehearse mode, one global and four per group, and binds each to
 * its assigner control when LoadInScope runs. The switches are created once in the constructor and
 * held in readonly fields. As a result, the properties always return the same instances that
 * LoadInScope registers.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class RehearseModeSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private readonly LedSwitchAssignerControlViewModel _globalRehearseMode;
        private readonly LedSwitchAssignerControlViewModel _group1RehearseMode;
        private readonly LedSwitchAssignerControlViewModel _group2RehearseMode;
        private readonly LedSwitchAssignerControlViewModel _group3RehearseMode;
        private readonly LedSwitchAssignerControlViewModel _group4RehearseMode;

        public RehearseModeSetupViewModel()
        {
            _globalRehearseMode = new LedSwitchAssignerControlViewModel();
            _group1RehearseMode = new LedSwitchAssignerControlViewModel();
            _group2RehearseMode = new LedSwitchAssignerControlViewModel();
            _group3RehearseMode = new LedSwitchAssignerControlViewModel();
            _group4RehearseMode = new LedSwitchAssignerControlViewModel();
        }

        public LedSwitchAssignerControlViewModel GlobalRehearseMode { get { return _globalRehearseMode; } }
        public LedSwitchAssignerControlViewModel Group1RehearseMode { get { return _group1RehearseMode; } }
        public LedSwitchAssignerControlViewModel Group2RehearseMode { get { return _group2RehearseMode; } }
        public LedSwitchAssignerControlViewModel Group3RehearseMode { get { return _group3RehearseMode; } }
        public LedSwitchAssignerControlViewModel Group4RehearseMode { get { return _group4RehearseMode; } }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Control names are the property names with a Ctrl suffix. The dictionary keys are the
            // distinct switch instances, so each switch is built against exactly one name.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { GlobalRehearseMode, "GlobalRehearseModeCtrl" },
                        { Group1RehearseMode, "Group1RehearseModeCtrl" },
                        { Group2RehearseMode, "Group2RehearseModeCtrl" },
                        { Group3RehearseMode, "Group3RehearseModeCtrl" },
                        { Group4RehearseMode, "Group4RehearseModeCtrl" }
                    });
        }
    }
}
