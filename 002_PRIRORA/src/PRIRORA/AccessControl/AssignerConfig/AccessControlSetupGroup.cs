/*
 * Configures the shared access-control builder for the setup screen by passing it the setup's
 * top-level control and function group ids and the "AccessControl." prefix from which child group
 * and control names are built.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.AccessControl.AssignerConfig
{
    public class AccessControlSetupGroup : AccessControlGroupBuilder
    {
        public static readonly ControlGroupId TopLevelControlGroupId = s_controlGroupSpecifier.ToControlGroupId("AccessControl.ScreenControls");
        public static readonly FunctionGroupId TopLevelFunctionGroupId = s_functionGroupSpecifier.ToFunctionGroupId("AccessControlFunctions");

        public AccessControlSetupGroup()
            : base(TopLevelControlGroupId, TopLevelFunctionGroupId)
        {
            GroupPrefix = "AccessControl.";
        }
    }
}
