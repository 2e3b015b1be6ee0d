using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerGroups;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.BroadcastSetupMenu.AssignerConfig;
using PRIRORA.BroadcastSetupMenu.Data;
using PRIRORA.BroadcastSetupMenu.ScreenPageMenu;
using PRIRORA.NetworkTypes;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.RalneRen.Platform.PathNumberMapViewer;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.SetupMenu.ViewModels.Broadcast;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Options;
using PRIRORA.SetupMenu.ViewModels.Broadcast.Showfiles;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Query;
using Xunit;

namespace BroadcastSetupMenu.Tests
{
    /// <summary>
    /// The setup menu's start steps that run without WPF, as its app (SetupMenuApp) runs them: its RalneRen step with
    /// the flags the app names ("InitRalneRen"), "Function and Control Groups" (SetupMenuGroupCreator) with the data
    /// root's initial assignments (over a setup page without its screens), "Build Data Root" and "Load Data Root" for
    /// the data root's options and show files pages, and the screen page menu's allowed setup pages. The whole data root is not built here: its layer manager page
    /// holds WPF's FrameworkElement (its drag and drop groups), and its console configuration page queues work with the
    /// Dispatcher.BeginInvoke overload that Mono's WindowsBase leaves unimplemented; the window needs WPF.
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
            // The screen page menu, whose functions a process makes once, as the data root makes it.
            SetupMenuScreenPageMenuSetup menu = null;
            TestMenu.OnUi(() => menu = new SetupMenuScreenPageMenuSetup());
            Menu = menu;
        }

        private static readonly SetupMenuScreenPageMenuSetup Menu;

        [Fact]
        public void TheAppsFlagsMakeTheViewersItsGroupsReadTheGroupsHoldTheSetupControlsAndFunctionsAndTheDataRootsPagesLoad()
        {
            TestMenu.OnUi(SetupMenuGroupCreator.BuildGroups);
            var setupControls = new ControlGroupId("SetupControls", AssignerRegularity.NonRegular, 0, 0);
            var setupFunctions = new FunctionGroupId("SetupFunctions", AssignerRegularity.NonRegular, 0, 0);
            var root = (Root)FormatterServices.GetUninitializedObject(typeof(Root));
            // Stands in for the front panel layer manager's (092) selected destination layer, which reports the layer
            // selected as its regularity and regular; the data root's selected layer assigner follows it.
            var selectedLayer = new ServerFunction(new FunctionId("Dest.SelectedLayer", AssignerRegularity.NonRegular, 0, 0));
            TestMenu.OnUi(() =>
            {
                var setup = (SetupViewModel)FormatterServices.GetUninitializedObject(typeof(SetupViewModel));
                SetField(setup, "setupScreensLookup", new Dictionary<ScreenPageMenuSetupItem, PRIRORA.UIFramework.ViewModel>());
                SetField(setup, "<CurrentScreenPage>k__BackingField", new EnumAssignerControlViewModel<ScreenPageMenuSetupItem>());
                SetField(setup, "<SetupMenuItems>k__BackingField", new ObservableCollection<PRIRORA.UIFramework.ScreenPageMenuItemViewModel<ScreenPageMenuSetupItem>>());
                SetField(root, "m_menuSetup", Menu);
                SetField(root, "<Setup>k__BackingField", setup);
                root.MakeInitialAssignments();
            });
            // The pages as the data root's Setup makes them; the root loads its tree, then its children in its scope.
            var options = new OptionsViewModel();
            var showfiles = new BroadcastShowfilesViewModel();
            options.Load();
            showfiles.Load();
            using (var scope = new AssignerScope { Regularity = AssignerRegularity.NonRegular })
            {
                options.LoadInScope(scope);
            }

            Assert.NotNull(SystemSettingsViewer.TheSettingsViewer);
            Assert.NotNull(SystemCapabilitiesViewer.TheCapabilitiesViewer);
            Assert.NotNull(PathNumMapViewer.TheViewer);
            Assert.NotNull(PhysicalModelSettingViewer.TheSettingsViewer);
            Assert.NotNull(AppNetworkModeSettingsViewer.TheSettingsViewer);
            Assert.NotEmpty(ConsoleHardwareConfigStore.GetTileConfigs());
            var groups = Singleton<GroupManager>.Instance;
            // Selecting destination layer 2 gives the selected layer's controls that layer's group, as 026 builds it.
            Assert.True(TestMenu.Eventually(() => selectedLayer.JoinsEnded > 0));
            selectedLayer.SendToDisplays(new RegularityRegularValueEventArgs(AssignerRegularity.Layer, 2));
            Assert.True(TestMenu.Eventually(() => Equals(new FunctionGroupId(LayerManagerGroups.SelectedDestLayerFunctionGroupName, AssignerRegularity.Layer, 2, 0),
                groups.FindControlGroup(LayerManagerGroups.SelectedDestLayerControlGroupId).GetAssignedFunctionGroup()?.Id)));
            Assert.Same(groups.FindFunctionGroup(setupFunctions), groups.FindControlGroup(setupControls).GetAssignedFunctionGroup());
            // The status strip's (167) groups, as it builds them.
            Assert.Same(groups.FindFunctionGroup(new FunctionGroupId("StatusBarFunctions", AssignerRegularity.Monitoring, 0, 0)),
                groups.FindControlGroup(new ControlGroupId("StatusBarControls", AssignerRegularity.Continuous, 0, 0)).GetAssignedFunctionGroup());
            // A button for each query and show mode on each path type's row, and each quick load slot's two controls.
            Assert.NotEmpty(options.QuerySetup.DataMatrix.Data);
            Assert.All(options.QuerySetup.DataMatrix.Data, row =>
            {
                Assert.Equal(new List<QueryMode> { QueryMode.Area, QueryMode.InPlace }, row.OfType<QueryModeViewModel>().Select(button => button.QueryType));
                Assert.Equal(new List<ShowMode> { ShowMode.Fader, ShowMode.Procursus, ShowMode.QuClear }, row.OfType<ShowModeViewModel>().Select(button => button.ShowMode));
            });
            Assert.All(showfiles.ShowFileQuickLoadsControls.QuickLoadShowfileButtonControls, slot =>
                Assert.True(slot.QuickLoadShowfileButtonControl.HasBuiltControl && slot.QuickLoadShowfileAssignmentControl.HasBuiltControl));
        }

        private static void SetField(object target, string name, object value) =>
            target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

        [Fact]
        public void RemovingAndAddingSetupPagesReportsTheAllowedPagesOnlyOnAChange()
        {
            var menu = Menu;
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

        [Fact]
        public void LocalModeLeavesTheProfilePageOffUntilTheConnectionIsActive()
        {
            var function = typeof(SetupMenuScreenPageMenuSetup).GetField("m_setupItemFunction", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Menu);
            var allowed = (HashSet<ScreenPageMenuSetupItem>)function.GetType().GetField("allowedValues", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(function);
            // The console's connectivity mode and connection active settings, as its assigner shows them to the viewers.
            var mode = new ServerFunction(new FunctionId("ConnectivityMode", AssignerRegularity.Global, 0, 0));
            var active = new ServerFunction(new FunctionId("ConnectionActive", AssignerRegularity.Global, 0, 0));
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(ConnectivityModeSettingViewer.TheSettingsViewer.CurrentMode, mode.Id, AssignerFunctionLocation.Default);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(ConnectionActiveSettingViewer.TheSettingsViewer.ConnectionActiveSetting, active.Id, AssignerFunctionLocation.Default);
            Assert.True(TestMenu.Eventually(() => mode.JoinsEnded > 0 && active.JoinsEnded > 0));

            mode.SendToDisplays(new EnumValueEventArgs<ConnectivityMode>(ConnectivityMode.Local));
            Assert.True(TestMenu.Eventually(() => !allowed.Contains(ScreenPageMenuSetupItem.Setup_Profile)));
            active.SendToDisplays(BoolValueEventArgs.True);
            Assert.True(TestMenu.Eventually(() => allowed.Contains(ScreenPageMenuSetupItem.Setup_Profile)));
        }
    }
}
