using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.Effects.ViewModels.EQ;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;
using DraneNo.IODevice.ViewModels.Tests;
using Xunit;

namespace Effects.ViewModels.Tests
{
    /// <summary>Stands in for an effects parameter function of the audio server: what its controls send it.</summary>
    internal sealed class RecordingFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();

        public RecordingFunction(string name) : base(new FunctionId(name, AssignerRegularity.FunctionInput, 0, 0), DisplayAs.TextBox) { }

        public bool Joined { get; private set; }

        public IReadOnlyList<ValueEventArgs> Received { get { lock (received) return received.ToList(); } }

        public void JoinEnded() => Joined = true;

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    /// <summary>
    /// The graphic EQ panel of the effects screen as the effects container loads it (EffectsContainerViewModel: its
    /// panels under "EffectsContainerVM." and the rack type's prefix, in the Effects scope). The whole container cannot
    /// be made under Mono: the BBC PPM panel freezes WPF brushes, which Mono's WindowsBase does not implement.
    /// </summary>
    public class EqBandGainTests
    {
        private static GraphicEQViewModel LoadGraphicEq(int regular)
        {
            GraphicEQViewModel eq = null;
            TestMenu.OnUi(() =>
            {
                eq = new GraphicEQViewModel(EffectsRackType.Graphic);
                new AssignerScope { Regularity = AssignerRegularity.Effects, Regular = regular }
                    .Extend("EffectsContainerVM.")
                    .ExtendAndLoad(new Dictionary<string, ILoadsInAssignerScope> { { EffectsRackType.Graphic.GetEffectsRackTypeControlNamePrefix(), eq } });
            });
            return eq;
        }

        private static void Join(string control, int regular, AssignerFunction function) =>
            TestMenu.OnUi(() => PRIRORA.AssignerLib.Assigner.TheAssigner.AssignById(
                new ControlId("EffectsContainerVM.GraphicEQ." + control, AssignerRegularity.Effects, regular, 0),
                AssignerControlLocation.Local, function.Id, AssignerFunctionLocation.Local));

        [Fact]
        public void ABandGainTypedOnThePanelReachesItsFunction()
        {
            TestMenu.Start();
            var eq = LoadGraphicEq(1);
            var gain7 = new RecordingFunction("GraphicEQGain7");
            Join("EQGainFader7", 1, gain7);
            Assert.True(TestMenu.Eventually(() => gain7.Joined));

            TestMenu.OnUi(() => eq.Bands.Single(band => band.Number == 7).Gain.RealValueViewModel.Value.InputValue = -4.5);

            Assert.True(TestMenu.Eventually(() => gain7.Received.OfType<RealValueEventArgs>().Any()));
            Assert.Equal(-4.5, gain7.Received.OfType<RealValueEventArgs>().Last().RealValue);
        }

        // A band chosen on the surface (its gain's select LED lit) brings up a group of faders holding it: of the
        // overlapping groups (1 to 12, 11 to 22, 21 to 32) the first, unless a group holding it is up already.
        [Fact]
        public void AChosenBandBringsUpTheFirstGroupHoldingItUnlessOneIsUp()
        {
            TestMenu.Start();
            var eq = LoadGraphicEq(2);
            var select11 = new RecordingFunction("GraphicEQSelectGain11");
            var select22 = new RecordingFunction("GraphicEQSelectGain22");
            var group1 = new RecordingFunction("GraphicEQGroup1");
            var group2 = new RecordingFunction("GraphicEQGroup2");
            var group3 = new RecordingFunction("GraphicEQGroup3");
            Join("SelectEQGainFader11", 2, select11);
            Join("SelectEQGainFader22", 2, select22);
            Join("Group1Select", 2, group1);
            Join("Group2Select", 2, group2);
            Join("Group3Select", 2, group3);
            Assert.True(TestMenu.Eventually(() => new[] { select11, select22, group1, group2, group3 }.All(f => f.Joined)));

            TestMenu.OnUi(() => select22.SendToDisplays(LedValueEventArgs.On));
            Assert.True(TestMenu.Eventually(() => group2.Received.OfType<SwitchValueEventArgs>().Any()));
            Assert.Empty(group3.Received);

            // Group 2 is up (its LED lit): band 11, which it holds, leaves it up; no group is pressed.
            TestMenu.OnUi(() => group2.SendToDisplays(LedValueEventArgs.On));
            Assert.True(TestMenu.Eventually(() => eq.BandGroupSelector.SelectedBandGroup == eq.BandGroup2));
            TestMenu.OnUi(() => select11.SendToDisplays(LedValueEventArgs.On));
            // A press would go out from the switches' send queue: give it the time it takes there.
            Thread.Sleep(300);
            Assert.Empty(group1.Received);
        }
    }
}
