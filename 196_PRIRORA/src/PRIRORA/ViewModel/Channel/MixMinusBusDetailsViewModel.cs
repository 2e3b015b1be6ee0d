using System.Collections.Generic;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.ViewModel.Channel
{
    /// <summary>
    /// Detail controls for one mix-minus bus, as the channel details' routing page (033's mix-minus buses) shows
    /// them: its select and route-in switches, name, path number and the label of the path its backfeed belongs to,
    /// bound in the indexed "MixMinusDetails." scope of its Number (the page's paging is "MixMinusDetails.Paging");
    /// set Number before loading.
    /// </summary>
    public class MixMinusBusDetailsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        public MixMinusBusDetailsViewModel()
        {
            AddChildren(
                Select = new LedSwitchAssignerControlViewModel(),
                RouteIn = new LedSwitchAssignerControlViewModel(),
                Name = new LabelDisplayViewModel(),
                PathNumber = new LabelDisplayViewModel(),
                BackfeedOwnerLabel = new RegularityRegularLabellingViewModel("BackfeedOwner.", "None"));
        }

        public LedSwitchAssignerControlViewModel Select { get; private set; }

        public LedSwitchAssignerControlViewModel RouteIn { get; private set; }

        public LabelDisplayViewModel Name { get; private set; }

        public LabelDisplayViewModel PathNumber { get; private set; }

        /// <summary>The label of the path whose backfeed this bus is ("None" when it is no path's).</summary>
        public RegularityRegularLabellingViewModel BackfeedOwnerLabel { get; private set; }

        public int Number { get; set; }

        public void LoadInScope(AssignerScope assignerScope)
        {
            using (var scope = assignerScope.Extend("MixMinusDetails."))
            {
                scope.Index = Number;
                scope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
                {
                    { Select, "Select" },
                    { RouteIn, "RouteIn" },
                    { Name, "Name" },
                    { PathNumber, "PathNumber" },
                });
                scope.Load(BackfeedOwnerLabel);
            }
        }

        /// <summary>Sends a press, so the switch decides the new route-in state.</summary>
        public void ToggleRouteIn()
        {
            RouteIn.SendPress();
        }
    }
}
