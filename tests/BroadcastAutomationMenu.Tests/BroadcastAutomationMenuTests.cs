using System;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastAutomationMenu.Tests
{
    /// <summary>
    /// The automation menu's start steps that need no WPF, as its app runs them: the assigner ("CreateAssigner"), its
    /// RalneRen step with the flags the app names ("InitRalneRen"), the data root ("Build Data Root", "Load Data Root"),
    /// the groups ("Function and Control Groups") and its initial assignments ("Make Initial Assignments"). The window,
    /// its DataContext and the keyboard and status windows take WPF, which does not run under Mono.
    /// </summary>
    public class BroadcastAutomationMenuTests
    {
        [Fact]
        public void TheAppsFlagsMakeTheViewersItsDataRootAndGroupsReadAndTheRootAssignsTheGroups()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            // The WPF application, whose dispatcher the view models take, on a thread of its own.
            var ready = new ManualResetEventSlim();
            new Thread(() => { new System.Windows.Application(); ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            ready.Wait();
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<PRIRORA.FrontPanel.Shared.SurfaceIdProvider>.Instance);
            var assigner = new AutomationMenuAssigner();
            // The flags AutomationMenuApplication.ConfigureInitParameters gives the "InitRalneRen" step.
            RalneRenInit.Init(RalneRenInitFlags.SrcIncHeaders | RalneRenInitFlags.CrashReportAdd | RalneRenInitFlags.AssertStackTrace
                | RalneRenInitFlags.OutputWindow | RalneRenInitFlags.OutputConsole);

            var root = new AutomationMenuDataRoot();
            root.Load();
            AutomationMenuGroups.UncheckDockingPane();
            root.PerformTreeAction<IMakesInitialAssignments>(viewModel => viewModel.MakeInitialAssignments());

            Assert.NotNull(SystemSettingsViewer.TheSettingsViewer);
            Assert.NotNull(PathNumMapViewer.TheViewer);
            Assert.NotNull(ConnectivityModeSettingViewer.TheSettingsViewer);
            Assert.NotEmpty(ConsoleHardwareConfigStore.GetTileConfigs());
            var groups = Singleton<GroupManager>.Instance;
            Assert.Same(groups.FindFunctionGroup(AutomationScreenGroups.TopLevelFunctionGroupId),
                groups.FindControlGroup(AutomationScreenGroups.TopLevelControlGroupId).GetAssignedFunctionGroup());
            Assert.Same(groups.FindFunctionGroup(ApplicationViewControllerGroups.RootFunctionGroupId),
                groups.FindControlGroup(ApplicationViewControllerGroups.RootControlGroupId).GetAssignedFunctionGroup());
            Assert.Same(root.QuickControlLabels, root.AutomationViewModel.QuickControlLabelsViewModel);
            GC.KeepAlive(assigner);
        }
    }
}
