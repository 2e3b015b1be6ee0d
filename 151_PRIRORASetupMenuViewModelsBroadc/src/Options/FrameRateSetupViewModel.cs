/*
 * Holds four LED switch controls, one for each frame rate choice (PAL 24 drop-frame, PAL 24, PAL
 * 25 and NTSC), as children of one container. When loaded into an assigner scope, each control is
 * bound to the name that matches its property.
 */
using PRIRORA.UIFramework.Assigner;
using System.Collections.Generic;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class FrameRateSetupViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public FrameRateSetupViewModel()
        {
            // The properties are assigned inside the argument list, so the child list and the
            // properties share instances, which LoadInScope then uses as dictionary keys.
            AddChildren(
                SelectPAL24DF = new LedSwitchAssignerControlViewModel(),
                SelectPAL24 = new LedSwitchAssignerControlViewModel(),
                SelectPAL25 = new LedSwitchAssignerControlViewModel(),
                SelectNTSC = new LedSwitchAssignerControlViewModel()

                );
        }


        public LedSwitchAssignerControlViewModel SelectPAL24DF { get; private set; }
        public LedSwitchAssignerControlViewModel SelectPAL24 { get; private set; }
        public LedSwitchAssignerControlViewModel SelectPAL25 { get; private set; }
        public LedSwitchAssignerControlViewModel SelectNTSC { get; private set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Each control appears once as a key, and each name equals its property name, such as
            // SelectPAL24DF.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {SelectPAL24DF, "SelectPAL24DF"},
                {SelectPAL24, "SelectPAL24"},
                {SelectPAL25, "SelectPAL25"},
                {SelectNTSC, "SelectNTSC"},
            });
        }
    }
}
