using System.Runtime.Serialization;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace BroadcastEffectsMenu.Tests
{
    /// <summary>
    /// The effects menu's start as its app (EffectsMenuApp) runs it: its RalneRen step with the flags the app names
    /// ("InitRalneRen"), the groups ("Function and Control Groups") and the data root's initial assignments ("Make
    /// Initial Assignments"). The program's own assigner (EffectsMenuAssigner) connects to the effects assigner server; here a
    /// local assigner holds the controls, and the assignments run on a WPF dispatcher thread as in the program.
    /// </summary>
    public class BroadcastEffectsMenuTests
    {
        private static bool Joined(ControlGroupId controls, FunctionGroupId functions)
        {
            var groups = Singleton<GroupManager>.Instance;
            var controlGroup = groups.FindControlGroup(controls);
            return controlGroup != null && ReferenceEquals(controlGroup.GetAssignedFunctionGroup(), groups.FindFunctionGroup(functions));
        }

        [Fact]
        public void TheAppsFlagsMakeTheViewersItsGroupsReadAndTheDataRootJoinsTheGroupsBuilt()
        {
            TestMenu.Start();
            // The flags EffectsMenuApp.ConfigureInitParameters gives the "InitRalneRen" step.
            RalneRenInit.Init(RalneRenInitFlags.Wpf | RalneRenInitFlags.Windows | RalneRenInitFlags.Logging);
            EffectsMenuGroups.UncheckDockingPane();
            // The data root's own assignments; its children are not built here: the effects' meters hold WPF brushes,
            // which Mono has not.
            TestMenu.OnUi(() => ((IMakesInitialAssignments)FormatterServices.GetUninitializedObject(typeof(EffectsMenuDataRoot))).MakeInitialAssignments());

            Assert.NotNull(SystemSettingsViewer.TheSettingsViewer);
            Assert.NotNull(PathNumMapViewer.TheViewer);
            Assert.NotNull(AppNetworkModeSettingsViewer.TheSettingsViewer);
            Assert.True(Joined(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0),
                               new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0)));
            Assert.True(Joined(SurfaceGroupBuilder.SurfaceControlGroupId, SurfaceGroupBuilder.SurfaceFunctionGroupId));
            Assert.True(Joined(ApplicationViewControllerGroups.RootControlGroupId, ApplicationViewControllerGroups.RootFunctionGroupId));
        }
    }
}
