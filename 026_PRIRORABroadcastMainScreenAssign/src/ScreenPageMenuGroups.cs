/*
 * Declares the screen page menu's root control group and root function group, each holding a root
 * item and then a setup item, all marked local.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders
{
    public class ScreenPageMenuGroups : GroupBuilder
    {
        public ScreenPageMenuGroups()
        {

        }

        /// <summary>
        /// Both ids are static, so every instance of this builder and any other code that reads
        /// them get the same ids, with default regularity and zero indices.
        /// </summary>
        public static ControlGroupId RootControlGroupId = new ControlGroupId("ScreenPageMenuControls", AssignerRegularity.Default, 0, 0);
        public static FunctionGroupId RootFunctionGroupId = new FunctionGroupId("ScreenPageMenuFunctions", AssignerRegularity.Default, 0, 0);

        protected override void BuildControlGroups()
        {
            var controlGroup = new ControlGroup(RootControlGroupId, AssignerControlLocation.Local);

            controlGroup.AddControl("SelectScreenPageMenuRootItem");
            controlGroup.AddControl("SelectScreenPageMenuSetupItem");
        }

        protected override void BuildFunctionGroups()
        {
            var functionGroup = new FunctionGroup(RootFunctionGroupId);

            functionGroup.AddFunction("ScreenPageRootItem", null, null, null, AssignerFunctionLocation.Local);
            functionGroup.AddFunction("ScreenPageSetupItem", null, null, null, AssignerFunctionLocation.Local);
        }
    }
}
