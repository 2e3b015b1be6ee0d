using System.Collections.Generic;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    /// <summary>
    /// Detail controls for one master, as the channel details' routing page (033's masters) shows them: its select
    /// and route-in switches, name and path number, bound in the indexed "MasterDetails." scope of its Number (set it
    /// before loading). Like the track buses, a master has no level or feed point of its own here.
    /// </summary>
    public class MasterDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public MasterDetailsViewModel()
        {
            AddChildren(
                Select = new LedSwitchAssignerControlViewModel(),
                RouteIn = new LedSwitchAssignerControlViewModel(),
                Name = new LabelDisplayViewModel(),
                PathNumber = new LabelDisplayViewModel());
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }

        public LedSwitchAssignerControlViewModel RouteIn { get; private set; }

        public LabelDisplayViewModel Name { get; private set; }

        public LabelDisplayViewModel PathNumber { get; private set; }

        public int Number { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var scope = assignerScope.Extend("MasterDetails."))
            {
                scope.Index = Number;
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { Select, "Select" },
                    { RouteIn, "RouteIn" },
                    { Name, "Name" },
                    { PathNumber, "PathNumber" },
                });
            }
        }

        /// <summary>Sends a press, so the switch decides the new route-in state.</summary>
        public void ToggleRouteIn()
        {
            RouteIn.SendPress();
        }
    }
}
