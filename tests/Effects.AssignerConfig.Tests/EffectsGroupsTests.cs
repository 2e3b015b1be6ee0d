using System.Linq;
using PRIRORA.AssignerGroups;
using PRIRORA.AssignerLib;
using PRIRORA.Effects.AssignerConfig.GroupBuilders;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;
using Xunit;

namespace Effects.AssignerConfig.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>
    /// The effects rack's groups as a program builds them at its start (025 and 024 call BuildGroups): the effects
    /// container's control groups at each location, one panel per rack type, and each FX slot's function groups,
    /// one per rack type.
    /// </summary>
    // One collection: the builders fill the one group manager and the effect function groups' shared slot tables.
    [Collection("Effects groups")]
    public class EffectsGroupsTests
    {
        private const AssignerControlLocation FxRack = AssignerControlLocation.EffectsSettingsWindow;
        private static readonly object BuildLock = new object();
        private static bool built;

        public EffectsGroupsTests()
        {
            lock (BuildLock)
            {
                if (!built)
                {
                    Assert.NotNull(TestAssigner.Instance);
                    new EffectsGroups().BuildGroups();
                    built = true;
                }
            }
        }

        private static ControlGroup Controls(string name) =>
            Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId(name, AssignerRegularity.RackFx, 1, 0));

        private static FunctionGroup Functions(string name, int slot = 1) =>
            Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId(name, AssignerRegularity.FxSlotNumber, slot, 0));

        private static string[] ControlNames(ControlGroup group) => group.GetControlIds().Select(id => id.Name).ToArray();

        private static string[] FunctionNames(FunctionGroup group) => group.GetFunctionIds().Select(id => id.Name).ToArray();

        [Fact]
        public void TheRackContainerHoldsAPanelForEachRackTypeNamedAsTheEffectsViewModelsNameIt()
        {
            var container = Controls("EffectsContainer" + FxRack);

            var panels = container.GetContainedControlGroupIds().Select(id => id.Name).ToList();
            // The effect buttons, then the 77 rack type panels.
            Assert.Equal(78, panels.Count);
            Assert.Contains("AmpCab" + FxRack, panels);
            Assert.Equal(new[] { "EffectsContainerVM.AmpCab.PreGain", "EffectsContainerVM.AmpCab.SelectPreGain" },
                ControlNames(Controls("AmpCab" + FxRack)).Take(2));
        }

        [Fact]
        public void EachSlotHasAFunctionGroupForEachRackType()
        {
            var slotFunctions = Functions("FXFunctions", 96);

            var groups = slotFunctions.GetContainedFunctionGroupIds().ToList();
            Assert.Equal(78, groups.Count);
            Assert.All(groups, id => Assert.Equal(96, id.Regular));
            var ampCab = Functions("FxAmpCabFunctions", 96);
            Assert.Equal(new[] { "AmpCabPreGain", "Select.AmpCabPreGain.Default.I0" }, FunctionNames(ampCab).Take(2));
        }

        [Fact]
        public void RackControlsAndFunctionsCoverEveryRack()
        {
            var rackControls = ControlNames(Controls("RackControls" + FxRack));
            Assert.Equal(8 * 3 + 1, rackControls.Length);
            Assert.Equal(new[] { "FXRack8.RackName", "FXRack8.RackNumber", "MiscFXSolo8", "FXList" }, rackControls.Skip(21));

            var rackFunctions = Singleton<GroupManager>.Instance.FindFunctionGroup(new FunctionGroupId("RackFunctions", AssignerRegularity.Fx, 1, 0));
            Assert.Equal(8 * 3 + 1, rackFunctions.NumFunctions);
        }

        [Theory]
        [InlineData(EffectsRackType.SixTapMultiTapDelay, "Multi6TapDelay", 6)]
        [InlineData(EffectsRackType.TwoTapMultiTapDelay, "Multi2TapDelay", 2)]
        public void AMultiTapDelayHasAButtonAndASelectTripleForEachOfItsTaps(EffectsRackType type, string panel, int taps)
        {
            Assert.Equal(taps * 3, ControlNames(Controls(panel + FxRack)).Length);
            Assert.Equal($"EffectsContainerVM.{panel}.T{taps}Button.StatusLed", ControlNames(Controls(panel + FxRack)).Last());

            var functions = FunctionNames(Functions("Fx" + type + "Functions"));
            Assert.Equal(taps * 3, functions.Length);
            Assert.Equal("Select" + type + "Tap" + taps, functions.Last());
        }

        [Fact]
        public void AParametricEqHasMiddleBandControlsForAllButItsFiltersBands()
        {
            var sixBand = ControlNames(Controls("Parametric6EQ" + FxRack));
            var tenBand = ControlNames(Controls("Parametric10EQ" + FxRack));

            Assert.Contains("EffectsContainerVM.Parametric6EQ.BandSelect4", sixBand);
            Assert.DoesNotContain("EffectsContainerVM.Parametric6EQ.BandSelect5", sixBand);
            Assert.Contains("EffectsContainerVM.Parametric10EQ.BandSelect8", tenBand);
            Assert.DoesNotContain("EffectsContainerVM.Parametric10EQ.BandSelect9", tenBand);
        }

        [Fact]
        public void ASingleBandDynamicEqHasNoPageSelectorsAndItsBandIsAlwaysSelected()
        {
            var oneBand = Functions("FxDynamicEQ1").GetFunctionIds().ToArray();
            var fourBand = Functions("FxDynamicEQ").GetFunctionIds().ToArray();

            Assert.Equal(GroupBuilder.NoFunctionId, oneBand[4]);
            Assert.Equal(GroupBuilder.LedOnId, oneBand[8]);
            Assert.Equal("SelectDynamicEQBandPage", fourBand[4].Name);
            Assert.Equal("SelectDynamicEQBand1", fourBand[8].Name);
        }

        [Fact]
        public void SlotRoutingCarriesTheSlaveOnlyOnTheRackScreen()
        {
            var rack = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EffectsRackSlotRouting" + FxRack, AssignerRegularity.Int, 1, 0));
            var channelView = Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("InsertRackSlotRouting" + AssignerControlLocation.ChannelView1, AssignerRegularity.Int, 1, 0));

            Assert.Equal(new[] { "EffetcsRackSlotRouting.RackSlotContent", "EffetcsRackSlotRouting.SlaveRegular" }, ControlNames(rack));
            Assert.Equal(new[] { "Insert.RackSlotContent" }, ControlNames(channelView));
            Assert.Null(Singleton<GroupManager>.Instance.FindControlGroup(new ControlGroupId("EffectsRackSlotRouting" + AssignerControlLocation.ChannelView1, AssignerRegularity.Int, 1, 0)));
        }

        [Fact]
        public void AutoGainPagesRoundUpToWholePagesOfEight()
        {
            Assert.Equal(1, EffectsGroups.GetAutoGainPages(EffectsRackType.AutoGain4));
            Assert.Equal(2, EffectsGroups.GetAutoGainPages(EffectsRackType.AutoGain12));
            Assert.Equal(2, EffectsGroups.GetAutoGainPages(EffectsRackType.AutoGain16));
            Assert.Equal(0, EffectsGroups.GetAutoGainPages(EffectsRackType.Reverb));
        }

        [Fact]
        public void TheMonitorMatrixShowsAllItsOutputsAndTheLargeMatrixTwelve()
        {
            Assert.Equal(8, EffectsGroups.GetMatrixMixerMaxNumDisplayedOutputs(EffectsRackType.MatrixMixerS));
            Assert.Equal(12, EffectsGroups.GetMatrixMixerMaxNumDisplayedOutputs(EffectsRackType.MatrixMixerL));
        }
    }
}
