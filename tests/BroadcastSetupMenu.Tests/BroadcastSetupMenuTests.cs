using System.Collections.Generic;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastSetupMenu.AssignerConfig;
using PRIRORA.BroadcastSetupMenu.ScreenPageMenu;
using PRIRORA.NetworkTypes;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastSetupMenu.Tests
{
    /// <summary>
    /// The setup menu's start steps that run without WPF: "Function and Control Groups" (SetupMenuGroupCreator) with the
    /// data root's first assignment, and the screen page menu's allowed setup pages. The data root itself needs the
    /// options page, whose constructor throws here (see the report), and the window needs WPF.
    /// </summary>
    public class BroadcastSetupMenuTests
    {
        // The settings viewers that the start's "InitRalneRen" step makes (one each per process).
        static BroadcastSetupMenuTests()
        {
            TestMenu.OnUi(() =>
            {
                new PRIRORA.RalneRen.Platform.SettingsViewer.AppNetworkModeSettingsViewer(AssignerFunctionLocation.Local);
                new PRIRORA.RalneRen.Platform.SettingsViewer.ConnectionActiveSettingViewer();
                new PRIRORA.RalneRen.Platform.SettingsViewer.ConnectivityModeSettingViewer();
                new PRIRORA.RalneRen.Platform.PathNumberMapViewer.PathNumMapViewer();
            });
        }

        [Fact]
        public void TheGroupsHoldTheSetupControlsAndFunctionsThatTheRootAssigns()
        {
            TestMenu.Start();
            TestMenu.OnUi(SetupMenuGroupCreator.BuildGroups);
            var controls = Singleton<GroupManager>.Instance.GetControlGroupDictionary();
            var functions = Singleton<GroupManager>.Instance.GetFunctionGroupDictionary();
            var setupControls = new ControlGroupId("SetupControls", AssignerRegularity.NonRegular, 0, 0);
            var setupFunctions = new FunctionGroupId("SetupFunctions", AssignerRegularity.NonRegular, 0, 0);
            Assert.True(controls.ContainsKey(setupControls));
            Assert.True(functions.ContainsKey(setupFunctions));
            Singleton<GroupManager>.Instance.Assign(setupControls, setupFunctions);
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
