/*
 * Defines the routing overview panel: one selectable LED switch plus five bus-feed lists, each
 * built for a different assigner regularity. The switch is registered with the selectable-panel
 * base under "RoutesSelected". LoadInScope hands every scoped child to the base loader under a
 * "RoutingOverview." extension of the caller's scope.
 */
using System.Collections.Generic;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.ChannelView.ViewModels.Broadcast;
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerLib;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.ChannelStrips
{
    public class RoutesOverviewViewModel : SelectablePanelViewModel, ILoadsInAssignerScope
    {
        public RoutesOverviewViewModel()
        {
            // The switch is created inside the dictionary initialiser and stored in Selected at
            // the same moment, so the property and the dictionary entry refer to the same object.
            SelectableViewControls = new Dictionary<string, LedSwitchAssignerControlViewModel>()
            {
                { "RoutesSelected", Selected = new LedSwitchAssignerControlViewModel()}
            };

            // Each list gets its own regularity, which sets the kind of bus it lists: master,
            // stem, aux, mix-minus output or track inputs.
            AddChildren(
                MasterRoutes = new PathBusFeedListViewModel(AssignerRegularity.NonDryMixMaster),
                StemRoutes = new PathBusFeedListViewModel(AssignerRegularity.NonDryStem),
                AuxRoutes = new PathBusFeedListViewModel(AssignerRegularity.NonDryAux),
                MixMinusRoutes = new PathBusFeedListViewModel(AssignerRegularity.MixMinusOutput),
                TrackBusRoutes = new PathBusFeedListViewModel(AssignerRegularity.TrackInputs)
            );
        }
        public LedSwitchAssignerControlViewModel Selected { get; private set; }
        public PathBusFeedListViewModel MasterRoutes { get; private set; }
        public PathBusFeedListViewModel StemRoutes { get; private set; }
        public PathBusFeedListViewModel AuxRoutes { get; private set; }
        public PathBusFeedListViewModel MixMinusRoutes { get; private set; }
        public PathBusFeedListViewModel TrackBusRoutes { get; private set; }
        
        /// <summary>
        /// Unlike the function panel, the extended scope is passed directly to
        /// LoadAllScopedChildren. The children are not named one by one here.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope.Extend("RoutingOverview."));
        }
    }
}
