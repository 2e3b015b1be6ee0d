/*
 * Declares the assigner groups for the application view controller: one control group placed on
 * the crosspoint panel and one function group, both under fixed transitory ids. Each group names
 * three entries for display, visibility and registration, and every function is placed at the
 * Unseen location.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using FunctionGroup = PRIRORA.AssignerGroups.FunctionGroup;

namespace PRIRORA.ApplicationViewController.AssignerConfig
{
    public class ApplicationViewControllerGroups : GroupBuilder
    {
        /// <summary>
        /// Public static ids, so other code can refer to these groups by the same name and
        /// regularity.
        /// </summary>
        public static ControlGroupId RootControlGroupId = new ControlGroupId("ApplicationViewControllerControls", AssignerRegularity.Transitory);
        public static FunctionGroupId RootFunctionGroupId = new FunctionGroupId("ApplicationViewControllerFunctions", AssignerRegularity.Transitory);

        protected override void BuildControlGroups()
        {
            // The three control names are added in a fixed order: display, visibility,
            // registration.
            var rootControlGroup = new AssignerGroups.ControlGroup(RootControlGroupId, AssignerControlLocation.CrosspointPanel);
            rootControlGroup.AddControl("ApplicationViewDisplayControl");
            rootControlGroup.AddControl("ApplicationViewVisibilityControl");
            rootControlGroup.AddControl("ApplicationViewRegistrationControl");
        }

        protected override void BuildFunctionGroups()
        {
            // The function names follow the same display, visibility, registration order as the
            // controls.
            var rootFunctionGroup = new FunctionGroup(RootFunctionGroupId);
            rootFunctionGroup.AddFunction("ApplicationViewDisplayFunction", location: AssignerFunctionLocation.Unseen);
            rootFunctionGroup.AddFunction("ApplicationViewVisibilityFunction", location: AssignerFunctionLocation.Unseen);
            rootFunctionGroup.AddFunction("ApplicationViewRegistrationFunction", location: AssignerFunctionLocation.Unseen);
        }
    }
}
