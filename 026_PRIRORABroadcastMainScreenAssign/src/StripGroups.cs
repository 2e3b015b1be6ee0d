/*
 * Configures strip assigner groups by overriding the GroupBuilder hooks. Control groups are built
 * for each channel-view control location, and function groups are sized to the maximum number of
 * channel views. Helper functions set up the input/output and insert routing view configurations
 * and a switch function. The insert configuration is kept in a field because the switch is built
 * from its selection function ids.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.FrontPanel.Shared.Routing;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public partial class StripGroups : GroupBuilder
    {
        private OrSwitchFunction variableCollection;
        private StripInsertRoutesViewConfiguration logDisposed;

        #region Constructors
        public StripGroups()
        {

        }
        #endregion

        #region GroupBuilder
        protected override void BuildControlGroups()
        {
            foreach (AssignerControlLocation urlInitialized in AssignerControlLocationHelper.GetChannelViewControlLocations())
            {
                // For every location, ProcessNetwork runs before Rebuild.
                ProcessNetwork(urlInitialized);
                Rebuild(urlInitialized);
            }
        }
        protected override void BuildFunctionGroups()
        {
            OpenResource(UISizes.MaxChannelViews);
            OpenPackage();
        }
        protected override void BuildHelperFunctions()
        {
            // The base helpers are built before the strip-specific ones.
            base.BuildHelperFunctions();
            StripInputOutputRoutesViewConfiguration isDisposed = new StripInputOutputRoutesViewConfiguration();
            isDisposed.BuildRoutingDisplayHelperFunctions();
            logDisposed = new StripInsertRoutesViewConfiguration();
            // This runs before the switch below reads RoutingPointSelectionFunctionIds from this
            // configuration.
            logDisposed.BuildRoutingDisplayHelperFunctions();
            // The switch has the single caption "Routes", TurnsOff input behaviour and a green
            // LED.
            variableCollection = new OrSwitchFunction("SelectFunctionPanelInsertRoutes", AssignerRegularity.FourteenDeviceBank,
            0, 0, new string[] { "Routes" },
            logDisposed.RoutingPointSelectionFunctionIds,
            OrSwitchFunction.SwitchInputBehaviour.TurnsOff, LedColourType.Green);
        }
        #endregion

        #region Group Builder
        private void RemoveOutline(ControlGroupSpecifier captionSet, AssignerControlLocation urlInitialized)
        {
            // The id appends the location's string, giving each location its own visibility group.
            ControlGroup nullGroup = new ControlGroup(
                captionSet.ToControlGroupId("StripVisibilityControls" + urlInitialized.ToString()),
                urlInitialized);

            nullGroup.AddControl("StripControls.ChannelBarVisibility");

            nullGroup.AddControl("StripControls.Selected");
        }

        #endregion
    }
}
