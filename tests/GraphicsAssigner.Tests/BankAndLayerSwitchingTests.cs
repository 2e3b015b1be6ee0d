using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.GraphicsAssignerLib;
using PRIRORA.GraphicsAssignerLib.GroupHelpers;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace GraphicsAssigner.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>Plays a function of another program: whatever it sends reaches the controls assigned to it.</summary>
    internal sealed class SourceFunction : AssignerFunction
    {
        public SourceFunction(string name, AssignerRegularity regularity, int regular, OutputValidity outputValid = OutputValidity.Enabled)
            : base(name, regularity, regular, 0, DisplayAs.Switch, outputValid: outputValid) { }

        protected override void Input(ValueEventArgs e) { }
    }

    /// <summary>Plays a path's function: keeps the inputs that reach it.</summary>
    internal sealed class RecordingFunction : AssignerFunction
    {
        public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

        public RecordingFunction(string name) : base(name, AssignerRegularity.Aux, 1, 0, DisplayAs.Switch) { }

        protected override void Input(ValueEventArgs e) { lock (Inputs) Inputs.Add(e); }
    }

    /// <summary>
    /// A bay's tiles follow the layer and bank that the bay's AssignBankToTile function names: each tile's control
    /// group is given the function group of the layer entry at the bank index plus the tile's place in the bay.
    /// Layers arrive as the LayerPush function pushes them to the layer manager.
    /// </summary>
    public class BankAndLayerSwitchingTests
    {
        private const string TileGroup = "TileStrip";
        private const string PathGroup = "PathFG";
        private const string TestGroup = "TestFG";
        private static readonly object SetupLock = new object();
        private static SourceFunction layerPush;

        private static PRIRORA.AssignerLib.Assigner TheAssigner => TestAssigner.Instance;

        private static GroupManager Groups => Singleton<GroupManager>.Instance;

        private static List<RegularAndRegularity> Paths(AssignerRegularity regularity, int count)
            => Enumerable.Range(1, count).Select(regular => new RegularAndRegularity(regularity, regular)).ToList();

        /// <summary>
        /// A bay of 16 tile control groups with its TileBankGroupAssigner, the bay's AssignBankToTile source, and the
        /// named layers pushed to the layer manager with a function group for each of their paths.
        /// </summary>
        private static (TileBankGroupAssigner assigner, SourceFunction assignBank) MakeBay(int bay, params (string name, List<RegularAndRegularity> paths)[] layers)
        {
            lock (SetupLock)
            {
                if (layerPush == null)
                {
                    Assert.NotNull(TheAssigner);
                    LayerManager.Flags = LayerManagerFlags.CreateTileLayersControl;
                    layerPush = new SourceFunction("LayerPush", AssignerRegularity.GraphicsAssigner, 0);
                    Assert.NotNull(LayerManager.Instance);
                }
            }
            int first = (bay - 1) * 16 + 1;
            for (int regular = first; regular < first + 16; regular++)
                Groups.AddControlGroup(new ControlGroup(TileGroup, AssignerRegularity.Strip, regular, 0));
            foreach (var layer in layers)
            {
                foreach (var path in layer.paths)
                    if (Groups.FindFunctionGroup(new FunctionGroupId(PathGroup, path.Regularity, path.Regular, 0)) == null)
                        Groups.AddFunctionGroup(new FunctionGroup(PathGroup, path.Regularity, path.Regular, 0));
                layerPush.SendToDisplays(new TileLayerEventArgs(layer.name, bay, layer.paths));
                Assert.True(Eventually(() => LayerManager.Instance.GetLayer(layer.name) != null));
            }
            var assignBank = new SourceFunction("AssignBankToTile", AssignerRegularity.DecIncRegularity, bay);
            var assigner = new TileBankGroupAssigner(TileGroup, AssignerRegularity.Strip, PathGroup, bay, 0x1000 + bay, TestGroup);
            return (assigner, assignBank);
        }

        private static FunctionGroupId AssignedTo(int tileRegular)
            => Groups.FindControlGroup(new ControlGroupId(TileGroup, AssignerRegularity.Strip, tileRegular, 0))?.GetAssignedFunctionGroup()?.Id;

        private static bool Eventually(Func<bool> condition, double seconds = 5)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    return false;
                Thread.Sleep(20);
            }
            return true;
        }

        private static bool AssignedEventually(int tileRegular, AssignerRegularity regularity, int regular)
            => Eventually(() => Equals(AssignedTo(tileRegular), new FunctionGroupId(PathGroup, regularity, regular, 0)));

        [Fact]
        public void SwitchingLayerGivesTheBaysTilesTheOtherLayersPaths()
        {
            var (assigner, assignBank) = MakeBay(1, ("LayerA", Paths(AssignerRegularity.InputChannel, 16)), ("LayerB", Paths(AssignerRegularity.Aux, 16)));
            int layerChanges = 0;
            assigner.OnLayerChanged += (from, to) => Interlocked.Increment(ref layerChanges);

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerA", 0));
            Assert.True(AssignedEventually(1, AssignerRegularity.InputChannel, 1));
            Assert.True(AssignedEventually(16, AssignerRegularity.InputChannel, 16));

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerB", 0));
            Assert.True(AssignedEventually(1, AssignerRegularity.Aux, 1));
            Assert.True(AssignedEventually(16, AssignerRegularity.Aux, 16));
            Assert.Equal("LayerB", assigner.LayerName);
            Assert.Equal(2, layerChanges);
        }

        [Fact]
        public void SwitchingBankMovesTheBaysTilesAlongTheLayer()
        {
            var (assigner, assignBank) = MakeBay(2, ("LayerC", Paths(AssignerRegularity.Stem, 32)));
            var banks = new List<int>();
            assigner.OnBankChanged += index => { lock (banks) banks.Add(index); };

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerC", 0));
            Assert.True(AssignedEventually(17, AssignerRegularity.Stem, 1));

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerC", 16));
            Assert.True(AssignedEventually(17, AssignerRegularity.Stem, 17));
            Assert.True(AssignedEventually(32, AssignerRegularity.Stem, 32));
            Assert.Equal(16, assigner.LayerIndex);
            lock (banks)
                Assert.Equal(new[] { 0, 16 }, banks);
        }

        [Fact]
        public void TilesPastTheLayersEndAreLeftWithNoFunctions()
        {
            var (assigner, assignBank) = MakeBay(3, ("LayerD", Paths(AssignerRegularity.Master, 20)));

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerD", 0));
            Assert.True(AssignedEventually(48, AssignerRegularity.Master, 16));

            // Index 16 reaches entries 16 to 31: only the first four tiles (entries 16 to 19) have a path.
            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerD", 16));
            Assert.True(AssignedEventually(36, AssignerRegularity.Master, 20));
            Assert.True(Eventually(() => AssignedTo(37) == null));
        }

        [Fact]
        public void TestModeGivesEachTileItsTestGroupAndLeavingItRestoresTheLayer()
        {
            var (assigner, assignBank) = MakeBay(4, ("LayerE", Paths(AssignerRegularity.VCA, 16)));
            for (int regular = 49; regular <= 64; regular++)
                Groups.AddFunctionGroup(new FunctionGroup(TestGroup, AssignerRegularity.Strip, regular, 0));

            assignBank.SendToDisplays(new LayerPositionValueEventArgs("LayerE", 0));
            Assert.True(AssignedEventually(49, AssignerRegularity.VCA, 1));

            assigner.SetTestMode(true);
            Assert.True(Eventually(() => Equals(AssignedTo(50), new FunctionGroupId(TestGroup, AssignerRegularity.Strip, 50, 0))));

            assigner.SetTestMode(false);
            Assert.True(AssignedEventually(50, AssignerRegularity.VCA, 2));
        }

        [Fact]
        public void ABankSentToAScreenGivesThatScreensStripsTheLayersPaths()
        {
            // The front panel banks its strip controls over channel view 1; the layer manager's AssignBankToScreen
            // function for that view names the layer and the index the strips start at.
            MakeBay(5, ("LayerF", Paths(AssignerRegularity.Group, 20)));
            for (int regular = 1; regular <= 4; regular++)
                Groups.AddControlGroup(new ControlGroup("ScreenStrip", AssignerRegularity.SurfaceStrip, regular, 0));
            new GuiBankGroupAssigner("ScreenStrip", AssignerRegularity.SurfaceStrip, 1, 4, PathGroup, 1);
            var screen = new AutoEventAssignerControl("ScreenBankCtrl", AssignerRegularity.Gui, 0, 1);
            TheAssigner.AssignByName(screen, "AssignBankToScreen", AssignerRegularity.AllLayers, 0, 1, AssignerFunctionLocation.DirectlyAssigned);

            screen.Send(new LayerPositionValueEventArgs("LayerF", 16));
            Assert.True(Eventually(() => Equals(Groups.FindControlGroup(new ControlGroupId("ScreenStrip", AssignerRegularity.SurfaceStrip, 4, 0)).GetAssignedFunctionGroup()?.Id,
                new FunctionGroupId(PathGroup, AssignerRegularity.Group, 20, 0))));
        }

        [Fact]
        public void EachScreensAssignerGivesItsGroupTheSelectedPathsFunctions()
        {
            // The front panel makes one selected path assigner per screen, each with its own control group.
            Assert.NotNull(TheAssigner);
            var selected = new SourceFunction("ScreensSelectedPath", AssignerRegularity.Location, 0);
            Groups.AddFunctionGroup(new FunctionGroup("ScreenBayFG", AssignerRegularity.Aux, 3, 0));
            foreach (var screen in new[] { "ScreenBayA", "ScreenBayB" })
            {
                Groups.AddControlGroup(new ControlGroup(screen, AssignerRegularity.Dsp, 1, 0));
                new RegularityRegularGroupAssigner(screen, AssignerRegularity.Dsp, 1, "ScreenBayFG", new NetworkFunctionId(selected.Id, AssignerFunctionLocation.Local));
            }

            selected.SendToDisplays(new RegularityRegularValueEventArgs(AssignerRegularity.Aux, 3));
            foreach (var screen in new[] { "ScreenBayA", "ScreenBayB" })
                Assert.True(Eventually(() => Equals(Groups.FindControlGroup(new ControlGroupId(screen, AssignerRegularity.Dsp, 1, 0)).GetAssignedFunctionGroup()?.Id,
                    new FunctionGroupId("ScreenBayFG", AssignerRegularity.Aux, 3, 0))));
        }

        [Fact]
        public void APathSelectorPassesInputToTheSelectedPath()
        {
            // The selector's light is off, so the first of the two paths is the selected one.
            Assert.NotNull(TheAssigner);
            var pathA = new RecordingFunction("PathSelectorPathA");
            var pathB = new RecordingFunction("PathSelectorPathB");
            var selector = new SourceFunction("PathSelectorSwitch", AssignerRegularity.Aux, 1);
            selector.SendToDisplays(LedValueEventArgs.Off);
            var paths = new MultiplePathSelectorFunction("PathSelector", new NetworkFunctionId(pathA.Id, AssignerFunctionLocation.Local),
                new NetworkFunctionId(pathB.Id, AssignerFunctionLocation.Local), new NetworkFunctionId(selector.Id, AssignerFunctionLocation.Local));
            var control = new AutoEventAssignerControl("PathSelectorCtrl", AssignerRegularity.Gui, 0, 0);
            TheAssigner.Assign(control, paths);

            control.Send(new RegularityRegularValueEventArgs(AssignerRegularity.Aux, 3));
            Assert.True(Eventually(() => { lock (pathA.Inputs) return pathA.Inputs.Count == 1; }));
            Assert.Empty(pathB.Inputs);
        }

        [Fact]
        public void TheInsertedRackSlotHelperShowsA5FxSlotAndClearsForAnyOtherSlot()
        {
            Assert.NotNull(TheAssigner);
            new EffectsRackSlotIdToRegularityRegularHelper("SlotHelper", AssignerRegularity.Hydra, 1, 0);
            var slot = new SourceFunction("SlotHelperSlot", AssignerRegularity.Aux, 1, OutputValidity.WRITE_READ_VALUE);
            TheAssigner.AssignById(new ControlId("SlotHelper.Ctrl", AssignerRegularity.Hydra, 1, 0), AssignerControlLocation.Local, slot);
            var shown = new AutoEventAssignerControl("SlotHelperDisplay", AssignerRegularity.Gui, 0, 2);
            ValueEventArgs last = null;
            shown.DisplayChanged += (s, e) => last = e;
            TheAssigner.AssignByName(shown, "SlotHelper.Fn", AssignerRegularity.Hydra, 1, 0, AssignerFunctionLocation.DirectlyAssigned);

            slot.SendToDisplays(new EffectsRackSlotIdValueEventArgs { Regularity = AssignerRegularity.ASSIGNER_REG_EFFECTS_RACK_5FX, Regular = 2 });
            Assert.True(Eventually(() => last is RegularityRegularValueEventArgs r && r.Regularity == AssignerRegularity.ASSIGNER_REG_EFFECTS_RACK_5FX && r.Regular == 2));
            slot.SendToDisplays(new EffectsRackSlotIdValueEventArgs { Regularity = AssignerRegularity.EffectSlot, Regular = 3 });
            Assert.True(Eventually(() => last is RegularityRegularValueEventArgs r && r.Regularity == AssignerRegularity.NotSet));
        }

        [Fact]
        public void SettingABankFillsThatBanksSixteenEntriesOfTheLayer()
        {
            var layer = new HeterogeneousLayer(Paths(AssignerRegularity.InputChannel, 48));
            layer.SetBank(new BankMetadata { BankRegular = 2, Regulars = Paths(AssignerRegularity.Aux, 16) });

            Assert.True(layer.GetRegular(15, out int regular, out AssignerRegularity regularity));
            Assert.Equal((AssignerRegularity.InputChannel, 16), (regularity, regular));
            Assert.True(layer.GetRegular(16, out regular, out regularity));
            Assert.Equal((AssignerRegularity.Aux, 1), (regularity, regular));
            Assert.True(layer.GetRegular(32, out regular, out regularity));
            Assert.Equal((AssignerRegularity.InputChannel, 33), (regularity, regular));
        }
    }
}
