/*
 * Defines the surface group pair for the effects menu: one control group placed at RedundancyGraph
 * and one function group, each identified by a public static id. BuildControlGroups and
 * BuildFunctionGroups each add a follow detail entry first and then a nested preset browser group.
 * The control names match those built by EffectsMenuDataRoot.Load, and the same ids are later
 * paired in its MakeInitialAssignments.
 */
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;

namespace BroadcastEffectsMenu
{
    internal class SurfaceGroupBuilder : GroupBuilder
    {
        /// <summary>
        /// Static fields are initialized before any instance field initializer runs, so these
        /// groups can use SurfaceControlGroupId and SurfaceFunctionGroupId even though the ids are
        /// declared further down.
        /// </summary>
        private readonly ControlGroup surfaceControls = new ControlGroup(
            SurfaceControlGroupId, 
            AssignerControlLocation.RedundancyGraph);
        private readonly FunctionGroup surfaceFunctions = new FunctionGroup(SurfaceFunctionGroupId);

        /// <summary>
        /// These public ids are what EffectsMenuDataRoot passes to GroupManager.Assign, so they must match
        /// the ids used to build the groups here.
        /// </summary>
        public static readonly ControlGroupId SurfaceControlGroupId = new ControlGroupId("SurfaceControls", AssignerRegularity.Continuous, 0, 0);
        public static readonly FunctionGroupId SurfaceFunctionGroupId = new FunctionGroupId("SurfaceFunctions", AssignerRegularity.Continuous, 0, 0);

        protected override void BuildControlGroups()
        {
            AddFollowDetailControl();
            AddPresetBrowserControls();
        }

        /// <summary>
        /// This mirrors BuildControlGroups, adding the follow detail entry first and the nested
        /// preset group second.
        /// </summary>
        protected override void BuildFunctionGroups()
        {
            AddFollowDetailFunction();
            AddPresetBrowserFunctions();

        }

        private void AddPresetBrowserControls()
        {
            // Each control name here must match a name built in EffectsMenuDataRoot.Load;
            // "DrivespaceControl" is one example.
            surfaceControls.AddControlGroup(
                new ControlGroup(
                    "PresetBrowserControls",
                    AssignerRegularity.Continuous,
                    0,
                    0,
                    AssignerControlLocation.RedundancyGraph)
                        .AddControl("EffectsRack.FxPresetsBrowser")
                        .AddControl("DrivespaceControl"));
        }

        /// <summary>
        /// The nested group is Continuous at 0, 0, while both of its functions are Monitoring in
        /// the FunctionList. "System Drive Space" appears alongside the "DrivespaceControl" control
        /// that the sibling control group holds.
        /// </summary>
        private void AddPresetBrowserFunctions()
        {
            surfaceFunctions.AddFunctionGroup(
                new FunctionGroup(
                    "PresetBrowserFunctions",
                    AssignerRegularity.Continuous,
                    0,
                    0)
                        .AddFunction(
                            "Effects Page Presets Navigator",
                            AssignerRegularity.Monitoring,
                            0,
                            0,
                            AssignerFunctionLocation.FunctionList)
                        .AddFunction(
                            "System Drive Space",
                            AssignerRegularity.Monitoring,
                            0,
                            0,
                            AssignerFunctionLocation.FunctionList));
        }

        /// <summary>
        /// "FollowDetailButton" is the name that EffectsMenuDataRoot.Load gives its FollowDetail
        /// control.
        /// </summary>
        private void AddFollowDetailControl()
        {
            surfaceControls.AddControl("FollowDetailButton");
        }

        private void AddFollowDetailFunction()
        {
            // This function is placed as a QuickControl at FrameworkVeryHigh, while the preset
            // functions are placed in the FunctionList at Monitoring.
            surfaceFunctions.AddFunction(
                "CombinedFollowDetail",
                AssignerRegularity.FrameworkVeryHigh,
                0,
                0,
                AssignerFunctionLocation.QuickControl);
        }
    }
}
