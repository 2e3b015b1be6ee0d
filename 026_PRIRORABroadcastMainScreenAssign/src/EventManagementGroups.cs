/*
 * Describes event management for the assigner as two parallel trees: control groups under a Global
 * root and function groups under a PerSurface root. Each tree holds one "Manager" subgroup.
 * BuildControlGroups lists thirteen display and button controls, and BuildFunctionGroups lists
 * thirteen functions in a matching order, for example the automation cue list display alongside
 * "Cue Navigator List". Both methods are overrides of GroupBuilder, and the root ids are exposed
 * as public statics.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders 
{
    public class EventManagementGroups : GroupBuilder
    {
        /// <summary>
        /// These specifiers must stay above the public id fields. Static initializers run in
        /// textual order, so moving them below would make ToControlGroupId and ToFunctionGroupId
        /// run on a null specifier.
        /// </summary>
        static readonly ControlGroupSpecifier controlGroupSpecifier = new ControlGroupSpecifier(AssignerRegularity.Global, 1, 0);
        static readonly FunctionGroupSpecifier functionGroupSpecifier = new FunctionGroupSpecifier(AssignerRegularity.PerSurface, 0, 0);

        /// <summary>
        /// Root ids are public static fields built from the same specifiers as the Manager
        /// subgroups, so root and child ids share regularity and numbering.
        /// </summary>
        public static ControlGroupId TopLevelControlGroupId =
            controlGroupSpecifier.ToControlGroupId("EventManagerControls");

        public static FunctionGroupId TopLevelFunctionGroupId =
            functionGroupSpecifier.ToFunctionGroupId("EventManagerFunctions");

        protected override void BuildControlGroups()
        {
            // The root and the Manager subgroup are both Internal control locations. The subgroup
            // is attached to the root before its thirteen controls are added.
            ControlGroup rootGroup = new ControlGroup(TopLevelControlGroupId, AssignerControlLocation.Internal);
            
            ControlGroup managerGroup = new ControlGroup(controlGroupSpecifier.ToControlGroupId("Manager"), AssignerControlLocation.Internal);
            rootGroup.AddControlGroup(managerGroup);
            managerGroup.AddControl("Manager.EventListDisplay");
            managerGroup.AddControl("Manager.EventStateListDisplay");
            managerGroup.AddControl("Manager.SelectedEventDisplay");
            managerGroup.AddControl("Manager.SelectedEventSourceDisplay");
            managerGroup.AddControl("Manager.SelectedEventDestinationDisplay");
            managerGroup.AddControl("Manager.AutomationCueListDisplay");
            managerGroup.AddControl("Manager.New");
            managerGroup.AddControl("Manager.Duplicate");
            managerGroup.AddControl("Manager.Delete");
            managerGroup.AddControl("Manager.AddSource");
            managerGroup.AddControl("Manager.AddDestination");
            managerGroup.AddControl("Manager.RemoveSource");
            managerGroup.AddControl("Manager.RemoveDestination");
        }

        protected override void BuildFunctionGroups()
        {
            // Unlike the control groups, the function groups take no location. Each location is
            // given per function instead.
            FunctionGroup rootGroup = new FunctionGroup(TopLevelFunctionGroupId);
            FunctionGroup managerGroup = new FunctionGroup(functionGroupSpecifier.ToFunctionGroupId("Manager"));
            rootGroup.AddFunctionGroup(managerGroup);

            // All thirteen functions are marked External, in contrast with the Internal locations
            // used for the control groups and for the selection functions' inputs.
            managerGroup.AddFunction("EventManagerList", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerStateList", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerSelected", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerSelectedSource", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerSelectedDestination", functionLocation: AssignerFunctionLocation.External);
            // This is the only function name containing spaces. It sits in the slot matching the
            // Manager.AutomationCueListDisplay control.
            managerGroup.AddFunction("Cue Navigator List", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerNew", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerDuplicate", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerDelete", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerAddSource", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerAddDestination", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerRemoveSource", functionLocation: AssignerFunctionLocation.External);
            managerGroup.AddFunction("EventManagerRemoveDestination", functionLocation: AssignerFunctionLocation.External);
        }
    }
}
