using System.Collections.Generic;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastSetupMenu.AssignerConfig;
using PRIRORA.BroadcastSetupMenu.ScreenPageMenu;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastSetupMenu.Tests
{
    /// <summary>
    /// The setup menu's start steps that run without WPF, as its app (SetupMenuApp) runs them: its RalneRen step with
    /// the flags the app names ("InitRalneRen"), "Function and Control Groups" (SetupMenuGroupCreator) with the data
    /// root's first assignment, and the screen page menu's allowed setup pages. The data root itself is not built here:
    /// its options page's query setup makes a button for each QueryMode, and 127's QueryMode also holds the graphics
    /// assigner's Compressed and Expanded, for which the button's constructor throws (see the report); the window needs
    /// WPF.
    /// </summary>
    public class BroadcastSetupMenuTests
    {
        // The app's "InitRalneRen" step (once a process, as in the program), with the flags that SetupMenuApp's
        // ConfigureInitParameters gives it: the groups and the screen page menu's disabler read its viewers.
        static BroadcastSetupMenuTests()
        {
            // As the app's start (TempestApp) sets it: the hardware configuration store's files lie under its folders.
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            TestMenu.Start();
            RalneRenInit.Init(RalneRenInitFlags.Console | RalneRenInitFlags.TaskSystem | RalneRenInitFlags.Telnet
                | RalneRenInitFlags.WaitForDebugger);
        }

        [Fact]
        public void TheAppsFlagsMakeTheViewersItsGroupsReadAndTheGroupsHoldTheSetupControlsAndFunctions()
        {
            TestMenu.OnUi(SetupMenuGroupCreator.BuildGroups);
            var setupControls = new ControlGroupId("SetupControls", AssignerRegularity.NonRegular, 0, 0);
            var setupFunctions = new FunctionGroupId("SetupFunctions", AssignerRegularity.NonRegular, 0, 0);
            Singleton<GroupManager>.Instance.Assign(setupControls, setupFunctions);

            Assert.NotNull(SystemSettingsViewer.TheSettingsViewer);
            Assert.NotNull(SystemCapabilitiesViewer.TheCapabilitiesViewer);
            Assert.NotNull(PathNumMapViewer.TheViewer);
            Assert.NotNull(PhysicalModelSettingViewer.TheSettingsViewer);
            Assert.NotNull(AppNetworkModeSettingsViewer.TheSettingsViewer);
            Assert.NotEmpty(ConsoleHardwareConfigStore.GetTileConfigs());
            var groups = Singleton<GroupManager>.Instance;
            Assert.Same(groups.FindFunctionGroup(setupFunctions), groups.FindControlGroup(setupControls).GetAssignedFunctionGroup());
        }

        [Fact]
        public void RemovingAndAddingSetupPagesReportsTheAllowedPagesOnlyOnAChange()
        {
            TestMenu.Start();
            SetupMenuScreenPageMenuSetup menu = null;
            TestMenu.OnUi(() => menu = new SetupMenuScreenPageMenuSetup());
            var reported = new List<HashSet<ScreenPageMenuSetupItem>>();
            menu.AllowedSetupItemsChangedEvent += (s, e) => reported.Add(e.EnumHashSet);

            menu.RemoveSetupLevelItems(new[] { ScreenPageMenuSetupItem.Setup_Banks });
            menu.RemoveSetupLevelItems(new[] { ScreenPageMenuSetupItem.Setup_Banks });
            menu.AddSetupLevelItems(new[] { ScreenPageMenuSetupItem.Setup_Banks });

            Assert.Equal(2, reported.Count);
            Assert.DoesNotContain(ScreenPageMenuSetupItem.Setup_Banks, reported[0]);
            Assert.Contains(ScreenPageMenuSetupItem.Options, reported[0]);
            Assert.Contains(ScreenPageMenuSetupItem.Setup_Banks, reported[1]);
        }
    }
}
