/*
 * Groups four LED switch controls into one container: three fader feel levels (light, medium and
 * heavy) and a fader notch status. It also binds each control to an assigner name when the
 * container is loaded into a scope. The constructor creates the controls and registers them as
 * children. LoadInScope then passes those same instances to the scope.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    public class FaderViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public FaderViewModel()
        {
            // Each control is assigned to its property inside the argument list, so the property
            // and the child list hold the same instance, which LoadInScope later uses as a
            // dictionary key.
            AddChildren(
                FaderFeelLight = new LedSwitchAssignerControlViewModel(),
                FaderFeelMedium = new LedSwitchAssignerControlViewModel(),
                FaderFeelHeavy = new LedSwitchAssignerControlViewModel(),
                FaderNotchStatus = new LedSwitchAssignerControlViewModel()
                );
        }

        public LedSwitchAssignerControlViewModel FaderNotchStatus { get; private set; }
        public LedSwitchAssignerControlViewModel FaderFeelLight { get; private set; }
        public LedSwitchAssignerControlViewModel FaderFeelMedium { get; private set; }
        public LedSwitchAssignerControlViewModel FaderFeelHeavy { get; private set; }


        public void LoadInScope(AssignerScope assignerScope)
        {
            // The controls are the dictionary keys, so a control can be named only once. The three
            // feel controls share the FaderFeelGenericCtrl prefix with a dotted suffix, while the
            // notch control uses its own name.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {FaderFeelLight, "FaderFeelGenericCtrl.Light"},
                {FaderFeelMedium, "FaderFeelGenericCtrl.Medium"},
                {FaderFeelHeavy, "FaderFeelGenericCtrl.Heavy"},
                {FaderNotchStatus, "FaderNotchCtrl" },

            });

        }

    }

}
