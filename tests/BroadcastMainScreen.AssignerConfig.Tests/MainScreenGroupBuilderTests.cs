using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib.Functions;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.GraphicsAssignerLib.SoftKeys;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastMainScreen.AssignerConfig.Tests
{
    public class MainScreenGroupBuilderTests
    {
        public MainScreenGroupBuilderTests()
        {
            TestEnvironment.Start();
        }

        private static GroupManager Groups => Singleton<GroupManager>.Instance;

        /// <summary>
        /// The job: the group builder, built as the front panel's startup builds it, makes its control groups per
        /// screen, one child group per soft key holding that key's name and index controls, and the function groups
        /// the keys are swapped into.
        /// </summary>
        [Fact]
        public void UserKeyGroups_BuildGroups_MakesOneControlGroupPerSoftKeyOnEachScreen()
        {
            new UserKeyGroups().BuildGroups();

            int keys = SoftKeyGroupIdUtils.NumberOfSoftKeys(SoftKeyGroupId.Ts300UserAGroupId);
            Assert.True(keys > 0);
            string keyGroupName = SoftKeyGroupIdUtils.GetGroupName(SoftKeyGroupId.Ts300UserAGroupId);
            foreach (var location in new[] { AssignerControlLocation.MainScreen, AssignerControlLocation.SmallScreen })
            {
                string name = "UserAUserKeySelectionControls_" + location;
                ControlGroup screen = Groups.FindControlGroup(new ControlGroupId(name, AssignerRegularity.AFL, 0, 0));
                Assert.NotNull(screen);
                Assert.Equal(Enumerable.Range(1, keys).Select(i => new ControlGroupId(name, AssignerRegularity.AFL, 0, i)),
                    screen.GetContainedControlGroupIds());

                ControlGroup lastKey = Groups.FindControlGroup(new ControlGroupId(name, AssignerRegularity.AFL, 0, keys));
                Assert.Equal(new[] { keyGroupName + "_DisplayName", keyGroupName + "_DisplayIndex" },
                    lastKey.GetControlIds().Select(id => id.Name));
                Assert.All(lastKey.GetControlIds(), id => Assert.Equal(keys, id.Index));
            }

            FunctionGroup functions = Groups.FindFunctionGroup(new FunctionGroupId("UserAUserKeySelectionFunctions", AssignerRegularity.AFL, 0, 0));
            Assert.Equal(Enumerable.Range(1, keys).Select(i => "UserSwitch" + i), functions.GetSwapPoints().Keys.OrderBy(k => int.Parse(k.Substring(10))));
        }

        /// <summary>
        /// The layer manager's groups, built as the front panel's startup builds them: each layerable path's group holds
        /// its number display, which shows the path's regular where the path numbering maps none (Layer here).
        /// </summary>
        [Fact]
        public void LayerManagerGroups_BuildGroups_ShowsEachPathsNumber()
        {
            new LayerManagerGroups().BuildGroups();

            FunctionId display = CommonTempestFunctionStore.GetRegularFormatDisplayFunction(AssignerRegularity.Layer, 2);
            FunctionGroup path = Groups.FindFunctionGroup(new FunctionGroupId(LayerManagerGroups.PathsFunctionGroupName, AssignerRegularity.Layer, 2, 0));
            Assert.Contains(path.GetFunctionIds(), id => id.Name == display.Name && id.Regularity == AssignerRegularity.Layer && id.Regular == 2);
            string shown = null;
            var control = new AutoEventAssignerControl("LayerManagerTestDisplay", AssignerRegularity.Layer, 2, 0);
            control.DisplayChanged += (s, e) => shown = (e as TextValueEventArgs)?.TxtValue;
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(control, display);
            Assert.Equal("002", shown);
        }

        /// <summary>
        /// The tiles' groups, built as the front panel's startup builds them: each layerable path gets its master and
        /// focus fader function groups, each with the path's gain value display (one per path, not a master's).
        /// </summary>
        [Fact]
        public void TileGroups_BuildGroups_MakesEachPathsFaderFunctions()
        {
            new TileGroups().BuildGroups();

            FunctionId gainDisplay = CommonTempestFunctionStore.GetRegularFormatDisplayFunction(AssignerRegularity.Layer, 3, "{0:00}", true);
            foreach (string prefix in new[] { "Master", "Focus" })
            {
                FunctionGroup fader = Groups.FindFunctionGroup(new FunctionGroupId(prefix + "FaderFunctions", AssignerRegularity.Layer, 3, 0));
                Assert.Contains(fader.GetFunctionIds(), id => id.Name == gainDisplay.Name && id.Regular == 3);
            }
        }

        /// <summary>
        /// The path link fast setup groups, built as the front panel's startup builds them: a channel view screen's fast
        /// setup controls, and a path's functions for them, one a control in the same order (the front panel's assigner
        /// that follows the linking's source path puts the path's group on the screen's).
        /// </summary>
        [Fact]
        public void PathLinkFastSetupGroups_BuildGroups_MakesAScreensControlsAndAPathsFunctions()
        {
            new PathLinkFastSetupGroups().BuildGroups();

            ControlGroup controls = Groups.FindControlGroup(new ControlGroupId("PathLinkFastSetupControls" + AssignerControlLocation.ChannelView2, AssignerRegularity.BayMainSection, 1, 0));
            FunctionGroup functions = Groups.FindFunctionGroup(new FunctionGroupId("PathLinkFastSetupFunctions", AssignerRegularity.Input, 3, 0));
            var controlNames = controls.GetControlIds().Select(id => id.Name).ToList();
            var functionIds = functions.GetFunctionIds().ToList();
            Assert.Equal(controlNames.Count, functionIds.Count);
            NetworkFunctionId faderGain = functionIds[controlNames.IndexOf("PathLinkFastSetup.FaderGain")];
            Assert.Equal(("FaderGain", AssignerRegularity.Input, 3), (faderGain.Name, faderGain.Regularity, faderGain.Regular));
        }

        /// <summary>
        /// The monitor section selection (088) swaps the monitor popout's and the monitor setup's per-section
        /// functions together: the chosen section's group goes to each swap point, and back again.
        /// </summary>
        [Fact]
        public void SwapInMonitorSection_PutsTheChosenSectionsFunctionsAtTheSwapPoint()
        {
            new MonitorSetupGroups(new[] { AssignerControlLocation.SmallScreen }).BuildGroups();
            new MainMonitorGroups(new[] { AssignerControlLocation.MainScreen }).BuildGroups();
            FunctionGroup setup = Groups.FindFunctionGroup(MonitorSetupGroups.MonitorSetupFunctionGroupId);
            FunctionGroup popout = Groups.FindFunctionGroup(MainMonitorGroups.MonitoringFunctionGroupId);
            FunctionGroupId setupMain = new FunctionGroupId("monitorSectionFunctions_setup", AssignerRegularity.Bit6, 0, 0);
            FunctionGroupId setupPfl = new FunctionGroupId("monitorSectionFunctions_setup", AssignerRegularity.Bit6, 1, 0);
            Assert.Equal(new[] { setupMain }, setup.GetContainedFunctionGroupIds());
            FunctionGroupId popoutMain = popout.GetContainedFunctionGroupIds().Single();

            MonitorSetupGroups.SwapInMonitorSection(MonitorSectionId.PflSection);
            MainMonitorGroups.SwapInMonitorSection(MonitorSectionId.PflSection);

            Assert.Equal(new[] { setupPfl }, setup.GetContainedFunctionGroupIds());
            FunctionGroupId popoutPfl = popout.GetContainedFunctionGroupIds().Single();
            Assert.Equal(popoutMain.Name, popoutPfl.Name);
            Assert.Equal(popoutMain.Regular + 1, popoutPfl.Regular);

            MonitorSetupGroups.SwapInMonitorSection(MonitorSectionId.MainSection);
            MainMonitorGroups.SwapInMonitorSection(MonitorSectionId.MainSection);

            Assert.Equal(new[] { setupMain }, setup.GetContainedFunctionGroupIds());
            Assert.Equal(new[] { popoutMain }, popout.GetContainedFunctionGroupIds());
        }
    }
}
