using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.UIFramework.Assigner.Annotations;
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;
using Xunit;

namespace MixedFormatStageBox.ViewModels.Tests
{
    /// <summary>A mixed-format box shaped as the A32's view model (079) shapes one: operating level and channels.</summary>
    [DeviceClassification("Mixed box")]
    [ScopeRegularity(Regularity)]
    [ScopeNamePrefix("NetIoMixed.")]
    internal sealed class MixedBoxViewModel : MixedFormatStageBoxViewModel
    {
        public MixedBoxViewModel() => AddChildren(OperatingLevel = new OperatingLevelViewModel(), Channels = new AnalogueChannelsViewModel(2, 1, new ushort[] { 2 }));

        [ScopeRegularSpecifierProperty] public int Regular => Index + 1;

        [AssignableComponent("OperatingLevel")] public OperatingLevelViewModel OperatingLevel { get; }

        [AssignableComponent("Channels")] public AnalogueChannelsViewModel Channels { get; }
    }

    [DeviceClassification("Mixed box")]
    internal sealed class MixedBoxes : DanteDeviceClassificationsHandler
    {
        protected override DanteDeviceViewModel BuildDanteDeviceViewModel() => new MixedBoxViewModel();
    }

    /// <summary>
    /// Stands in for the function the audio server makes for one parameter of a Dante device (DeviceControl, 101),
    /// named as its ParameterRangeBuilder (099) names the parameter: the enum's full type name, a dot, the member.
    /// </summary>
    internal sealed class DeviceFunction : AssignerFunction, IEndsJoins
    {
        private readonly int controls;
        private int joinsEnded;
        private ValueEventArgs received;

        public DeviceFunction(Enum parameter, int regular, int channel, int controls = 1)
            : base(parameter.GetType() + "." + parameter, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) => this.controls = controls;

        /// <summary>Whether the joins of its controls (as many as given) have ended (TestAssigner): what it shows them before is lost under Mono.</summary>
        public bool Joined => Volatile.Read(ref joinsEnded) == controls;

        public void JoinEnded() => Interlocked.Increment(ref joinsEnded);

        public ValueEventArgs Received => Volatile.Read(ref received);

        protected override void Input(ValueEventArgs e) => Volatile.Write(ref received, e);
    }

    public class MixedFormatStageBoxViewModelTests
    {
        /// <summary>Loads a box at the Dante device index as the menu does when the server classifies a device there.</summary>
        private static MixedBoxViewModel LoadBox(int index, params DeviceFunction[] functions)
        {
            Assert.True(new MixedBoxes().HandleClassificationAtIndex(new Classification("Mixed box"), index));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == index)));
            // What a function shows its controls on joining is lost under Mono (TestMenu); the test shows it after.
            Assert.True(TestMenu.Eventually(() => functions.All(f => f.Joined)));
            return (MixedBoxViewModel)registry.All.Single(d => d.Index == index);
        }

        // The box at Dante device index 4 (regular 5) shows its operating level and, its second input being in mic
        // mode, that input's mic gain as its current gain; a gain set through it reaches the server's MicGain
        // function of that input.
        [Fact]
        public void TheBoxShowsTheDevicesValuesAndAGainSetThroughItReachesTheDevice()
        {
            TestMenu.Start();
            var level = new DeviceFunction(DeviceParameterId.OperatingLevel, 5, 0);
            var mode = new DeviceFunction(AnalogueInputWithMicParameterId.Mode, 5, 2);
            var gain = new DeviceFunction(AnalogueInputWithMicParameterId.MicGain, 5, 2, controls: 2);
            var box = LoadBox(4, level, mode, gain);
            TestMenu.OnUi(() =>
            {
                level.SendToDisplays(new RealValueEventArgs(18));
                mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Mic));
                gain.SendToDisplays(new RealValueEventArgs(30));
            });

            var input = (AnalogueInputChannelWithMicViewModel)box.Channels.Inputs[1];
            Assert.Equal(18, box.OperatingLevel.Value.RealAsIntValue);
            Assert.Equal(30, input.CurrentGain.RealValueViewModel.Value.LatestValueFromServer);

            input.CurrentGain.RealValueViewModel.RequestSetInServer(24);
            Assert.True(TestMenu.Eventually(() => (gain.Received as RealValueEventArgs)?.RealValue == 24));
        }

        // A mic input's current gain follows the mode the server shows: the mic gain in mic mode, none in line mode
        // (the input has no line gain), and bindings are told each time.
        [Fact]
        public void AMicInputsCurrentGainFollowsItsModeAndTellsItsBindings()
        {
            TestMenu.Start();
            var mode = new DeviceFunction(AnalogueInputWithMicParameterId.Mode, 7, 2);
            var input = (AnalogueInputChannelWithMicViewModel)LoadBox(6, mode).Channels.Inputs[1];
            var changed = new List<string>();
            input.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

            TestMenu.OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Mic)));
            Assert.Same(input.MicViewModel.Gain, input.CurrentGain);
            Assert.Same(input.MicViewModel.GainLabel, input.CurrentGainLabel);

            TestMenu.OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Line)));
            Assert.Null(input.CurrentGain);
            Assert.Null(input.RealValVm);
            Assert.Equal(2, changed.Count(n => n == nameof(input.CurrentGain)));
        }

        // Every control of the box's view models binds a function the server makes for the box: a member of one of
        // its parameter enums (074) as ParameterRangeBuilder names it, or a local ownership's ".Switch"
        // (LocalOwnershipStateParameterControllerFactory, 179).
        [Fact]
        public void EveryControlBindsAFunctionTheServerMakesForTheBox()
        {
            var made = typeof(DeviceParameterId).Assembly.GetTypes()
                .Where(t => t.IsEnum && t.Namespace == "PRIRORA.MixedFormatStageBox" && t.Name.EndsWith("ParameterId"))
                .SelectMany(t => Enum.GetNames(t).Select(n => t + "." + n)).ToList();
            made.AddRange(made.Where(n => n.EndsWith(".LocalOwnership")).Select(n => n + ".Switch").ToList());

            var bound = typeof(MixedFormatStageBoxViewModel).Assembly.GetTypes()
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .SelectMany(p => p.GetCustomAttributes<AssignableControlAttribute>())
                .Select(a => a.FunctionName).Where(n => n != null).ToList();

            Assert.Contains(typeof(GpioOutputParameterId) + ".LocalOwnership.Switch", bound);
            Assert.Empty(bound.Except(made));
        }

        // Inputs take their kind from their number (listed: mic; else line gain where line inputs have it; else
        // plain); digital channels pair in order, an odd last one unpaired; GPIO outputs are all owned or all not,
        // labelled by number and direction.
        [Fact]
        public void TheBoxBuildsItsChannelsAndGpiosByTheirCountsAndKinds()
        {
            TestMenu.Start();
            var analogue = new AnalogueChannelsViewModel(3, 1, new ushort[] { 2, 9 }, true);
            Assert.Equal(new[] { typeof(AnalogueInputChannelWithLineGainViewModel), typeof(AnalogueInputChannelWithMicViewModel), typeof(AnalogueInputChannelWithLineGainViewModel) },
                analogue.Inputs.Select(i => i.GetType()));
            Assert.Equal(new[] { 1, 2, 3 }, analogue.Inputs.Select(i => i.ChannelNumber));
            Assert.IsType<AnalogueInputChannelWithoutMicViewModel>(new AnalogueChannelsViewModel(1).Inputs.Single());

            var digital = new DigitalChannelsViewModel(5, 4);
            Assert.Equal(2, digital.AesInputPairs.Count);
            Assert.Same(digital.AesInputs[2], digital.AesInputPairs[1].First);
            Assert.Same(digital.AesInputs[3], digital.AesInputPairs[1].Second);
            Assert.Equal(2, digital.AesOutputPairs.Count);

            var owned = new GpioViewModel(2, 2, true, (n, isInput) => (isInput ? "GPI " : "GPO ") + n);
            Assert.Equal(new[] { "GPI 1", "GPI 2", "GPO 1", "GPO 2" },
                owned.GpioAll.Gpis.Cast<IHasLabel>().Concat(owned.GpioAll.Gpos.Cast<IHasLabel>()).Select(g => g.Label));
            Assert.True(owned.HasOwnership);
            Assert.False(new GpioViewModel(0, 2, false).HasOwnership);
            Assert.All(new GpioViewModel(0, 2, false).GpioAll.Gpos, g => Assert.IsType<GpioOutputWithoutOwnershipViewModel>(g));
        }
    }
}
