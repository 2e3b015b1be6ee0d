/*
 * Defines the control group and the function group for the screen-view selector, both set to all
 * screens, and adds one control and one function to them;
 * MainMenuButtonViewModel.MakeInitialAssignments passes the two ids to the group manager to pair
 * the groups.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MainMenuButton.AssignerConfig
{
    public class MainMenuScreenViewGroups : GroupBuilder
    {
        public static ControlGroupId RootControlGroupId = new ControlGroupId("ScreenViewMenuControls",
            AssignerRegularity.AllScreens, 0, 0);

        public static FunctionGroupId RootFunctionGroupId = new FunctionGroupId("ScreenViewMenuFunctions",
            AssignerRegularity.AllScreens, 0, 0);

        protected override void BuildControlGroups()
        {
            // The control uses the same name that MainMenuButtonViewModel.Load binds
            // CurrentScreenView to.
            new ControlGroup(RootControlGroupId, AssignerControlLocation.FrontPanelRight)
                .AddControl("SelectScreenViewMenuRootItem", null, null, null, null);
        }

        protected override void BuildFunctionGroups()
        {
            new FunctionGroup(RootFunctionGroupId)
                .AddFunction("ApplicationViewSelectFunction", null, null, null, AssignerFunctionLocation.FrontPanelLeft);
        }
    }
}
