using System;
using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.BroadcastMainScreen.AssignerConfig.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.UIConfig;
using PRIRORA.UtilsLib;
using Xunit;

namespace BroadcastMainScreen.AssignerConfig.Tests
{
    public class BayParamFunctionGroupsTests
    {
        /// <summary>
        /// The bay path's groups without its input B swappers, which follow the selected path of the shared functions
        /// (built over the project client, which runs only in the program).
        /// </summary>
        private sealed class BayGroupsWithoutInputBSwappers : BayGroups
        {
            protected override void BuildSelectionFunctions() { }
        }

        /// <summary>
        /// The bay's builders, built once (a selection function stands once in the assigner), in the order of the front
        /// panel's startup.
        /// </summary>
        private static readonly Lazy<bool> Built = new Lazy<bool>(() =>
        {
            TestEnvironment.Start();
            new FunctionPanelGroupSharedFunctions().BuildGroups();
            new BayParamFunctionGroups().BuildGroups();
            new BayGroupsWithoutInputBSwappers().BuildGroups();
            return true;
        });

        public BayParamFunctionGroupsTests()
        {
            Assert.True(Built.Value);
        }

        private static GroupManager Groups => Singleton<GroupManager>.Instance;

        /// <summary>
        /// The bay parameter groups, built as the front panel's startup builds them: each path gets a section for each
        /// of the five bus kinds that 188 names as bus routing destinations.
        /// </summary>
        [Fact]
        public void BayParamFunctionGroups_BuildGroups_MakesEachPathASectionForEachBusKind()
        {
            foreach (AssignerRegularity busKind in PathRegularityConfig.AllBusRoutingDestRegularities)
            {
                Assert.NotNull(Groups.FindFunctionGroup(new FunctionGroupId(BayParamFunctionGroups.SectionGroupNameStub + busKind, AssignerRegularity.Input, 3, 0)));
            }
        }

        /// <summary>
        /// The bay's EQ band 1 button, built as the front panel's startup builds it: pressed, it swaps band 1's labels
        /// (its frequency, gain and Q, as displays and switches) into each EQ path's full EQ functions and band 1's
        /// filter type picker into the path's bay functions.
        /// </summary>
        [Fact]
        public void SelectBayFunctionPanelEQBand1Page_SwapsTheBandsLabelsAndFilterTypePickerIntoEachPath()
        {
            var button = new AutoEventAssignerControl("BayEQBand1TestButton", AssignerRegularity.Strip, 0, 0);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(button, new FunctionId("SelectBayFunctionPanelEQBand1Page", AssignerRegularity.Strip, 0, 0));

            button.Send(SwitchValueEventArgs.On);

            FunctionGroupId labels = new FunctionGroupId("BayFullEQLabelFunctions.1", AssignerRegularity.Input, 3, 0);
            Assert.Equal(new[] { labels }, Groups.FindFunctionGroup(new FunctionGroupId("BayFullEQFunctions", AssignerRegularity.Input, 3, 0)).GetContainedFunctionGroupIds());
            Assert.Equal(new[] { "EQFreq", "EQGain", "EQQ", "EQFreq", "EQGain", "EQQ" }, Groups.FindFunctionGroup(labels).GetFunctionIds().Select(id => id.Name));
            Assert.Contains(new FunctionGroupId("FilterTypePickerFunctions.1", AssignerRegularity.Input, 3, 0),
                Groups.FindFunctionGroup(new FunctionGroupId(BayGroups.PathBayFunctionGroupName, AssignerRegularity.Input, 3, 0)).GetContainedFunctionGroupIds());
        }
    }
}
