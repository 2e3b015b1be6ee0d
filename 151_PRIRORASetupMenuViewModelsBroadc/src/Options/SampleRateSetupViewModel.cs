/*
 * Offers a choice between two sample rates as a pair of LED switches. Both are created as children
 * in the constructor and bound to the SampleRate48K and SampleRate96K assigner controls when
 * LoadInScope runs.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class SampleRateSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public SampleRateSetupViewModel()
        {
            AddChildren(new UIFramework.ViewModel[]
                {
                    Rate48K = new LedSwitchAssignerControlViewModel(),
                    Rate96K = new LedSwitchAssignerControlViewModel()
                });
        }

        public LedSwitchAssignerControlViewModel Rate48K { get; private set; }
        public LedSwitchAssignerControlViewModel Rate96K { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The control names are string literals that differ from the property names, so
            // renaming a property does not change which control it binds to.
            assignerScope.BuildAssignerControls(
                new Dictionary<IBuildsAssignerControl, string>
                    {
                        { Rate48K, "SampleRate48K" },
                        { Rate96K, "SampleRate96K" },
                    });
        }
    }
}
