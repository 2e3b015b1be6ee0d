using System;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.ApplicationViewController.AssignerConfig;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastAutomationMenu.Tests
{
    /// <summary>
    /// The automation menu's start steps that need no WPF, as its app runs them: the assigner ("CreateAssigner"), the
    /// groups ("Function and Control Groups"), the data root ("Build Data Root", "Load Data Root") and its initial
    /// assignments ("Make Initial Assignments"). The window, its DataContext and the keyboard and status windows take
    /// WPF, which does not run under Mono.
    /// </summary>
    public class BroadcastAutomationMenuTests
    {
        [Fact]
        public void TheDataRootAssignsTheAutomationAndViewControllerGroupsItsGroupsBuilt()
        {
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            // The WPF application, whose dispatcher the view models take, on a thread of its own.
            var ready = new ManualResetEventSlim();
            new Thread(() => { new System.Windows.Application(); ready.Set(); Dispatcher.Run(); }) { IsBackground = true }.Start();
            ready.Wait();
            AssignerControlViewModel.SetSurfaceIdProvider(Singleton<PRIRORA.FrontPanel.Shared.SurfaceIdProvider>.Instance);
            var assigner = new AutomationMenuAssigner();
            // The status strip's groups (167) read the connectivity viewers and the cue details (015) the settings
            // viewer, which RalneRenInit makes for these flags; the app's own flags (SrcIncHeaders...) name none of them
            // (reported to the lead).
            PRIRORA.RalneRen.Platform.RalneRenInit.Init(PRIRORA.RalneRen.Platform.RalneRenInitFlags.SettingsViewer
                | PRIRORA.RalneRen.Platform.RalneRenInitFlags.ConnectivityModeViewer);
            PageToken.UncheckDockingPane();
            var root = new AutomationMenuDataRoot();
            root.Load();

            ((IMakesInitialAssignments)root).MakeInitialAssignments();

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
