/*
 * Groups Start, Stop and Reset LED switch controls for the global loudness meter into one
 * container. When loaded, it binds them to assigner names within a scope extended with a
 * LoudnessMeterGlobal prefix.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class LoudnessMeterGlobalViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public LoudnessMeterGlobalViewModel()
        {
            // Assigning inside the argument list keeps the child list and the properties on the
            // same instances.
            AddChildren(
                Start = new LedSwitchAssignerControlViewModel(),
                Stop = new LedSwitchAssignerControlViewModel(),
                Reset = new LedSwitchAssignerControlViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel Start { get; private set; }
        public LedSwitchAssignerControlViewModel Stop { get; private set; }
        public LedSwitchAssignerControlViewModel Reset { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // The short names Start, Stop and Reset are built in the scope returned by Extend, not
            // in the scope passed in, so each is qualified by the "LoudnessMeterGlobal." prefix.
            assignerScope.Extend("LoudnessMeterGlobal.").BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {Start, "Start"},
                {Stop, "Stop"},
                {Reset, "Reset"},
            });
        }
    }
}
