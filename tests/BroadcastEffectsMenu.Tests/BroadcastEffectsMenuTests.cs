using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace BroadcastEffectsMenu.Tests
{
    /// <summary>
    /// The effects menu's groups, data root and initial assignments as its start makes them ("Function and Control
    /// Groups", "Build Data Root", "Load Data Root", "Make Initial Assignments"). The program's own assigner
    /// (MenuLoader) connects to the effects assigner server; here a local assigner holds the controls, and the
    /// view models are built on a WPF dispatcher thread as in the program.
    /// </summary>
    public class BroadcastEffectsMenuTests
    {
        static BroadcastEffectsMenuTests()
        {
            TestMenu.Start();
            // The settings viewers that RalneRen's start makes (its connectivity and settings viewers), which the
            // status strip's groups and view models follow.
            if (SystemSettingsViewer.TheSettingsViewer == null) new SystemSettingsViewer();
            if (ConnectivityModeSettingViewer.TheSettingsViewer == null) new ConnectivityModeSettingViewer();
            if (ConnectionActiveSettingViewer.TheSettingsViewer == null) new ConnectionActiveSettingViewer();
            if (AppNetworkModeSettingsViewer.TheSettingsViewer == null) new AppNetworkModeSettingsViewer(AssignerFunctionLocation.Ned);
        }

        private static bool Joined(ControlGroupId controls, FunctionGroupId functions)
        {
            var groups = Singleton<GroupManager>.Instance;
            var controlGroup = groups.FindControlGroup(controls);
            return controlGroup != null && ReferenceEquals(controlGroup.GetAssignedFunctionGroup(), groups.FindFunctionGroup(functions));
        }

        [Fact]
        public void TheGroupsStandUnderTheIdsTheInitialAssignmentsName()
        {
            TestMenu.Start();
            Toolbar.UncheckDockingPane();
            var groups = Singleton<GroupManager>.Instance;

            Assert.NotNull(groups.FindControlGroup(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0)));
            Assert.NotNull(groups.FindFunctionGroup(new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0)));
            Assert.NotNull(groups.FindControlGroup(SurfaceGroupBuilder.SurfaceControlGroupId));
            Assert.NotNull(groups.FindFunctionGroup(SurfaceGroupBuilder.SurfaceFunctionGroupId));
        }

        [Fact(Skip = "Runs in the same assigner as the groups test, which has already added the view controller's ApplicationViewDisplayControl: the second add throws; run it alone")]
        public void TheInitialAssignmentsJoinTheStatusBarSurfaceAndViewControllerGroups()
        {
            TestMenu.Start();
            Toolbar.UncheckDockingPane();
            AspectScope dataRoot = null;
            TestMenu.OnUi(() =>
            {
                dataRoot = new AspectScope();
                dataRoot.Load();
                dataRoot.PerformTreeAction<IMakesInitialAssignments>(a => a.MakeInitialAssignments());
            });

            Assert.True(Joined(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0),
                               new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0)));
            Assert.True(Joined(SurfaceGroupBuilder.SurfaceControlGroupId, SurfaceGroupBuilder.SurfaceFunctionGroupId));
            Assert.True(Joined(ApplicationViewControllerGroups.RootControlGroupId, ApplicationViewControllerGroups.RootFunctionGroupId));
            Assert.Same(dataRoot.QuickControlLabels, dataRoot.Effects.QuickControlLabelsViewModel);
        }
    }
}
