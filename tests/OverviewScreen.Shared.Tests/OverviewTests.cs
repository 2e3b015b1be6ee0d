using System;
using System.IO;
using System.Threading;
using System.Windows.Threading;
using System.Linq;
using System.Windows;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.OverviewScreen.Shared.AssignerConfig;
using PRIRORA.OverviewScreen.Shared.Data;
using PRIRORA.RalneRen.Platform;
using PRIRORA.RalneRen.Platform.ConsoleHardwareConfiguration;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using Xunit;

namespace OverviewScreen.Shared.Tests
{
    /// <summary>Plays a function of another program (the main screen's, 026): what it shows reaches the overview.</summary>
    internal sealed class SourceFunction : AssignerFunction
    {
        public SourceFunction(string name, AssignerRegularity regularity)
            : base(name, regularity, 0, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e) { }

        /// <summary>
        /// Shows a value as the other program does, from the menu's dispatcher thread (the first selection of a view
        /// makes the path select functions of every path, which takes a while).
        /// </summary>
        public void Show(ValueEventArgs value) => Overview.OnUi(() => SendToDisplays(value));
    }

    /// <summary>
    /// The overview screen as its program joins it: the settings viewers and a console of one fader tile, the layer
    /// manager with its output layers and the Input layer of 300 paths pushed to it, the overview's groups, then the
    /// data root made, loaded and given its initial assignments. The root's view and paging switches follow the
    /// main screen's functions, played here.
    /// </summary>
    internal static class Overview
    {
        public static readonly Root Root;
        public static readonly SourceFunction InputView, OutputView, InputPaging;

        static Overview()
        {
            // 198's SeveritySetter.Add takes its own lock and then the trace listeners' global lock, while a trace on
            // another thread holds the global lock and waits for SeveritySetter's: a trace source made on the
            // dispatcher's thread while the bank assigners trace can deadlock. Without the global lock each listener
            // is locked on its own, and the two orders no longer meet.
            System.Diagnostics.Trace.UseGlobalLock = false;
            TestMenu.Start();
            PRIRORA.TalbeVik.ProcessUtil.SetSoftwarePlatform(PRIRORA.TalbeVik.SoftwarePlatform.Windows);
            PRIRORA.TalbeVik.SystemFilePaths.SetProductFileStructure(PRIRORA.TalbeVik.SystemFilePaths.ProductFileStructure.TempestBroadcast);
            RalneRenInit.Init(RalneRenInitFlags.SettingsViewer | RalneRenInitFlags.PathNumMapViewer);
            // One channel tile: with more, 092's MasterSelectedPathBlock makes every channel tile's control under the
            // same id and the assigner refuses the second (reported to the lead).
            var config = Path.GetTempFileName();
            FileSerializableObject<ConsoleHardwareConfig>.SerializeViaXmlSerializer(new ConsoleHardwareConfig(
                new[] { new TileConfig(TileType.Fader500, "2014", 1, 4, AssignerRegularity.Channel, 0, "Fader Tile 1") },
                new[] { new ScreenConfig(ScreenType.Main, 0, 4) }, null), config);
            ConsoleHardwareConfigStore.LoadHardwareConfigFile(config);
            File.Delete(config);

            LayerManager.Flags = LayerManagerFlags.CreateTileLayersControl | LayerManagerFlags.CreateOutputLayers;
            var layerPush = new SourceFunction("LayerPush", AssignerRegularity.GraphicsAssigner);
            layerPush.SendToDisplays(new TileLayerEventArgs("Input", 1,
                Enumerable.Range(1, 300).Select(r => new RegularAndRegularity(AssignerRegularity.DanteDevices, r)).ToList()));
            Assert.True(TestMenu.Eventually(() => LayerManager.Instance.GetLayer("Input") != null));

            InputView = new SourceFunction("SelectOverviewInputView", AssignerRegularity.Master);
            OutputView = new SourceFunction("SelectOverviewOutputView", AssignerRegularity.Master);
            InputPaging = new SourceFunction("PagingOverviewInputs", AssignerRegularity.Master);
            OverviewGroupCreator.BuildGroups();
            Root root = null;
            OnUi(() =>
            {
                root = new Root();
                root.Load();
                root.PerformTreeAction<IMakesInitialAssignments>(viewModel => viewModel.MakeInitialAssignments());
            });
            Root = root;
        }

        /// <summary>Runs the action on the dispatcher's thread and waits for it, for up to a minute.</summary>
        public static void OnUi(Action action)
        {
            var done = new ManualResetEventSlim();
            Exception failure = null;
            TestMenu.Ui.BeginInvoke(DispatcherPriority.Normal, (Action)(() =>
            {
                try { action(); }
                catch (Exception e) { failure = e; }
                finally { done.Set(); }
            }));
            Assert.True(done.Wait(60000));
            Assert.Null(failure);
        }

        /// <summary>Selects one view, as the main screen's view switches do (one lit at a time).</summary>
        public static void Select(SourceFunction view)
        {
            foreach (var other in new[] { InputView, OutputView }.Where(v => v != view))
                other.Show(LedValueEventArgs.Off);
            view.Show(LedValueEventArgs.On);
        }

        /// <summary>The function group the strip of an overview bank is given.</summary>
        public static FunctionGroupId StripFunctions(int bank, int strip) =>
            Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("OverviewBank" + bank.ToString("D2"), AssignerRegularity.OverviewStrip, strip, 0))
                ?.GetAssignedFunctionGroup()?.Id;

        public static bool Shows(int bank, int strip, int path) =>
            TestMenu.Eventually(() => Equals(StripFunctions(bank, strip), new FunctionGroupId("OverviewFunctions", AssignerRegularity.DanteDevices, path, 0)));
    }

    public class OverviewTests
    {
        // The input view shows the Input layer on the overview's banks, bank n its n-th bank of 16 paths; a page of
        // the input paging moves every bank on by a page of 16 banks.
        [Fact]
        public void TheInputViewShowsTheLayersBanksAndPagingMovesThemOnAPage()
        {
            Overview.Select(Overview.InputView);
            Overview.InputPaging.Show(new IntValueEventArgs(1));
            Assert.True(Overview.Shows(1, 1, 1));
            Assert.True(Overview.Shows(2, 1, 17));
            Assert.True(Overview.Shows(16, 16, 256));

            Overview.InputPaging.Show(new IntValueEventArgs(2));
            Assert.True(Overview.Shows(1, 1, 257));
            Assert.True(Overview.Shows(3, 12, 300));
        }

        // A strip past the end of the layer gets the blank overview functions, not the path it showed before.
        [Fact]
        public void StripsPastTheEndOfTheLayerAreLeftBlank()
        {
            Overview.Select(Overview.InputView);
            Overview.InputPaging.Show(new IntValueEventArgs(1));
            Assert.True(Overview.Shows(3, 13, 45));

            Overview.InputPaging.Show(new IntValueEventArgs(2));
            Assert.True(TestMenu.Eventually(() => Overview.StripFunctions(3, 13)?.Name == "BlankOverviewFunctions"));
        }

        // The output view hides the filter buttons of the output kinds the console has no paths of (none here).
        [Fact]
        public void TheOutputViewHidesTheFiltersOfOutputKindsWithoutPaths()
        {
            Overview.Select(Overview.OutputView);
            Assert.True(TestMenu.Eventually(() => Overview.Root.OutputRegularityButtonsConfiguration
                .Where(filter => filter.Key != AssignerRegularity.Output)
                .All(filter => filter.Value.Visibility == Visibility.Collapsed)));
        }
    }
}
