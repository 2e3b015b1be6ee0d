/*
 * Builds the assigner groups for bus navigation: one touch-screen control group for each
 * channel-view control location, and a root function group whose slots are filled by function
 * groups for each bus type. Each bus-type group lists five functions, the same count as the five
 * controls in each navigation panel: a display label, a lock function, a bus pages function with a
 * page size of 8, a read-only count of regulars, and an upper-panel paging function. The Fader and
 * RoutingView groups keep five entries by padding with NoFunctionId, and both put captionMap
 * fourth. captionMap is set only in BuildHelperFunctions, so that step must run before
 * BuildFunctionGroups or those two groups get an unset id.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.AssignerLib;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class BusNavigationGroups : GroupBuilder
    {
        /// <summary>
        /// Combines the PerControlSurface and Shared flags with a bitwise OR; every function group
        /// built below reuses this Regularity, so they all share the root's scope.
        /// </summary>
        public static readonly FunctionGroupId RootFunctionGroupId = new FunctionGroupId("BusNavigationFunctions", AssignerRegularity.PerControlSurface | AssignerRegularity.Shared);

        /// <summary>
        /// Holds the function id named "Zero"; it stays unset until QuoteWindow runs.
        /// </summary>
        private FunctionId captionMap;

        protected override void BuildControlGroups()
        {
            // The location is appended to both group names in ShowActivator, so groups built for
            // different locations get different names.
            foreach (var captionSet in AssignerControlLocationHelper.GetChannelViewControlLocations())
                ShowActivator(captionSet);
        }

        protected override void BuildFunctionGroups()
        {
            ExitServer();
        }

        protected override void BuildHelperFunctions()
        {
            QuoteWindow();
        }

        private void ShowActivator(AssignerControlLocation captionSet)
        {
            // The outer group sits at TouchScreen, while the inner panel group is given captionSet
            // as its own location.
            new ControlGroup(new ControlGroupId("BusNavigationControls" + captionSet, AssignerRegularity.PerControlSection ), AssignerControlLocation.TouchScreen)
                .AddControlGroup(
                    new ControlGroup("BusNavigationPanel" + captionSet, AssignerRegularity.PerControlSection, 0, 0, captionSet)
                        .AddControl("BusNavigationPanel.NavigationLabels")
                        .AddControl("BusNavigationPanel.LockButton")
                        .AddControl("BusNavigationPanel.FullPagesSelectable")
                        .AddControl("BusNavigationPanel.FullNumRegulars")
                        .AddControl("BusNavigationPanel.FullAndDryPaging")
                );
        }

        private void ExitServer()
        {
            // GetNoFunctionGroup(5) gives five slots, matching the five functions added to each
            // NavPanelFunctions group below.
            new FunctionGroup(RootFunctionGroupId)
                .AddFunctionGroup(GetNoFunctionGroup(5), "NavPanelFunctions");

            new FunctionGroup("NavPanelFunctions.Aux", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Aux"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(new BusPagesFunction("BusPages.PerAux.8", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerAux, 8).Id)
                .AddFunction(new ReadonlyIntAssignerFunction("PerAux.NumRegulars", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerAux.NumRegulars()).Id)
                .AddFunction(GroupSharedFunctions.AuxUpperPanelPagingFunction.Id);

            new FunctionGroup("NavPanelFunctions.Stem", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Stem"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(new BusPagesFunction("BusPages.PerStem.8", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerStem, 8).Id)
                .AddFunction(new ReadonlyIntAssignerFunction("PerStem.NumRegulars", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerStem.NumRegulars()).Id)
                .AddFunction(GroupSharedFunctions.StemUpperPanelPagingFunction.Id);

            new FunctionGroup("NavPanelFunctions.Master", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Master"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(new BusPagesFunction("BusPages.PerMaster.8", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerMaster, 8).Id)
                .AddFunction(new ReadonlyIntAssignerFunction("PerMaster.NumRegulars", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerMaster.NumRegulars()).Id)
                .AddFunction(GroupSharedFunctions.MasterUpperPanelPagingFunction.Id);

            new FunctionGroup("NavPanelFunctions.MixMinus", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Mix Minus"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(new BusPagesFunction("BusPages.PerMixMinus.8", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerMixMinus, 8).Id)
                .AddFunction(new ReadonlyIntAssignerFunction("PerMixMinus.NumRegulars", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerMixMinus.NumRegulars()).Id)
                .AddFunction(GroupSharedFunctions.MixMinusUpperPanelPagingFunction.Id);

            new FunctionGroup("NavPanelFunctions.TrackBus", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Track Bus"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(new BusPagesFunction("BusPages.PerTrackBus.8", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerTrackBus, 8).Id)
                .AddFunction(new ReadonlyIntAssignerFunction("PerTrackBus.NumRegulars", RootFunctionGroupId.Regularity, 0, 0, AssignerRegularity.PerTrackBus.NumRegulars()).Id)
                .AddFunction(GroupSharedFunctions.TrackBusUpperPanelPagingFunction.Id);

            // Fader has no bus pages, count or paging function; the NoFunctionId placeholders keep
            // captionMap fourth, the position the regulars count holds in the groups above.
            new FunctionGroup("NavPanelFunctions.Fader", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("Fader"))
                .AddFunction(GroupSharedFunctions.LockDisabledFunction.Id)
                .AddFunction(NoFunctionId)
                .AddFunction(captionMap)
                .AddFunction(NoFunctionId);

            // Unlike Fader, RoutingView also drops the lock function, leaving only the "View"
            // label and captionMap as real entries.
            new FunctionGroup("NavPanelFunctions.RoutingView", RootFunctionGroupId.Regularity)
                .AddFunction(CommonFunctionStore.GetDisplayFunctionId("View"))
                .AddFunction(NoFunctionId)
                .AddFunction(NoFunctionId)
                .AddFunction(captionMap)
                .AddFunction(NoFunctionId);
        }

        private void QuoteWindow()
        {
            // Called from BuildHelperFunctions; ExitServer reads this field, so the assignment has
            // to happen first.
            captionMap = new FunctionId("Zero", RootFunctionGroupId.Regularity);
        }
    }
}
