/*
 * Configures the shared access-control builder for the client screen by passing it the client's
 * top-level control and function group ids and the "AccessControlClient." prefix used to name
 * child groups and controls.
 */
using PRIRORA.NetworkTypes;
using PRIRORA.AssignerGroups;

namespace PRIRORA.AccessControl.AssignerConfig
{
    public class AccessControlClientGroup : AccessControlGroupBuilder
    {
        public static readonly ControlGroupId TopLevelControlGroupId = s_controlGroupSpecifier.ToControlGroupId("AccessControlClient.ScreenControls");
        public static readonly FunctionGroupId TopLevelFunctionGroupId = s_functionGroupSpecifier.ToFunctionGroupId("AccessControlClientFunctions");

        public AccessControlClientGroup()
            : base(TopLevelControlGroupId, TopLevelFunctionGroupId)
        {
            GroupPrefix = "AccessControlClient.";
        }
    }
}
