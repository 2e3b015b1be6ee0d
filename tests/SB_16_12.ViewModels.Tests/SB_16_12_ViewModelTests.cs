using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_16_12;
using PRIRORA.SB_16_12.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace SB_16_12.ViewModels.Tests
{
    /// <summary>The registry and the assigner are the program's one; the tests run one after another.</summary>
    public class SB_16_12_ViewModelTests
    {
        private static readonly SB_16_12_A_ClassificationHandler Boxes = new SB_16_12_A_ClassificationHandler();

        /// <summary>
        /// The function of a parameter of the box at a Dante device index, as the audio server's Dante devices host
        /// makes it: named after the parameter as 099's ParameterRangeBuilder names it (its enum's full name and the
        /// entry), in the Dante devices' regularity, at the device's regular (index + 1) and the channel's number.
        /// </summary>
        private static ServerFunction Function<TParameter>(int deviceIndex, int channel, TParameter parameter) where TParameter : struct
        {
            TestMenu.Start();
            return new ServerFunction(new FunctionIdFactory(AssignerRegularity.DanteDevices, deviceIndex + 1, channel).Create(typeof(TParameter) + "." + parameter));
        }

        /// <summary>
        /// The menu's SB 16.12 at the index once the registry has loaded it and the function's controls (the gain
        /// label and the gain show the mic gain) have joined it.
        /// </summary>
        private static SB_16_12_A_ViewModel Found(int deviceIndex, ServerFunction function, int controls = 1)
        {
            Boxes.HandleClassificationAtIndex(new Classification("SB 16.12", false), deviceIndex);
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == deviceIndex)));
            Assert.True(TestMenu.Eventually(() => function.JoinsEnded == controls));
            return (SB_16_12_A_ViewModel)registry.All.Single(d => d.Index == deviceIndex);
        }

        // An SB 16.12 the server lists gets the box's view model, whose input shows the mic gain the device function
        // holds, and a gain set through it reaches that function.
        [Fact]
        public void TheBoxsViewModelShowsTheDevicesMicGain_AndAGainSetThroughItReachesTheDeviceFunction()
        {
            var micGain = Function(4, 3, AnalogueInputParameterId.MicGain);
            var box = Found(4, micGain, 2);
            var gain = ((AnalogueInputChannelViewModel)box.Channels.Inputs[2]).MicViewModel.Gain.RealValueViewModel;

            TestMenu.OnUi(() => micGain.SendToDisplays(new RealValueEventArgs(35)));
            Assert.True(TestMenu.Eventually(() => gain.Value.LatestValueFromServer == 35));

            gain.RequestSetInServer(40);
            Assert.True(TestMenu.Eventually(() => micGain.Received.OfType<RealValueEventArgs>().Any(e => e.RealValue == 40)));
        }

        // A channel's current gain is none until the box reports its mode, then the line gain in line mode and the
        // mic gain in mic mode; each change of mode tells the screen.
        [Fact]
        public void AChannelsCurrentGainFollowsTheModeTheBoxReports()
        {
            var mode = Function(5, 2, AnalogueInputParameterId.Mode);
            var channel = (AnalogueInputChannelViewModel)Found(5, mode).Channels.Inputs[1];
            var told = new List<string>();
            channel.PropertyChanged += (s, e) => { lock (told) told.Add(e.PropertyName); };
            Assert.Null(channel.CurrentGain);

            TestMenu.OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Line)));
            Assert.True(TestMenu.Eventually(() => channel.CurrentGain == channel.LineViewModel.Gain));
            Assert.Same(channel.LineViewModel.GainLabel, channel.CurrentGainLabel);
            lock (told) Assert.Contains("CurrentGain", told);

            TestMenu.OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Mic)));
            Assert.True(TestMenu.Eventually(() => channel.CurrentGain == channel.MicViewModel.Gain));
            Assert.Same(channel.MicViewModel.Gain.RealValueViewModel.Value, channel.RealValVm);
        }

        // A device function the view models read is one the server makes (named after a parameter of the box, or
        // one of the two resets its inputs build under their own prefix), in the Dante devices' regularity; a name
        // in the box's old form ("SB_16_12.<kind>.<parameter>") is left only where the box has no such parameter.
        [Fact]
        public void TheViewModelsReadTheDeviceFunctionsUnderTheNamesAndRegularityTheServerGivesThem()
        {
            var server = typeof(AnalogueInputParameterId).Assembly.GetTypes().Where(t => t.IsEnum && t.Namespace == "PRIRORA.SB_16_12")
                .SelectMany(t => Enum.GetNames(t).Select(entry => t + "." + entry))
                .Concat(new[] { "SB_16_12.AnalogueInput.ResetMicGainCompensation", "SB_16_12.AnalogueInput.ResetLineGainCompensation" })
                .ToArray();
            var read = typeof(SB_16_12_A_ViewModel).Assembly.GetTypes()
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Select(p => p.GetCustomAttribute<AssignableControlAttribute>()?.FunctionName).Where(name => name != null).ToArray();

            Assert.Contains("PRIRORA.SB_16_12.AnalogueInputParameterId.MicGain", read);
            Assert.All(read.Except(server), name =>
            {
                var parts = name.Split(new[] { '.' }, 3);
                Assert.Equal("SB_16_12", parts[0]);
                Assert.DoesNotContain($"PRIRORA.SB_16_12.{(parts[1] == "DeviceA" ? "Device" : parts[1])}ParameterId.{parts[2]}", server);
            });
            Assert.Equal(AssignerRegularity.DanteDevices, typeof(SB_16_12_A_ViewModel).GetCustomAttribute<ScopeRegularityAttribute>().Value);
        }

        // The box's layout: 16 analogue inputs and 8 outputs, AES channels in neighbouring pairs (3/4 the second),
        // and of its two Dante modules only the second converts sample rates, the switch the box's view model gives.
        [Fact]
        public void TheViewModelHasTheBoxsChannels_AesPairsOfNeighbours_AndSrcOnlyOnTheSecondDanteModule()
        {
            TestMenu.Start();
            SB_16_12_A_ViewModel box = null;
            TestMenu.OnUi(() => box = new SB_16_12_A_ViewModel());

            Assert.Equal(new[] { 16, 8 }, new[] { box.Channels.Inputs.Count, box.Channels.Outputs.Count });
            Assert.Equal(2, box.AesChannels.AesInputPairs.Count);
            var pair = box.AesChannels.AesOutputPairs[1];
            Assert.Equal(new[] { 3, 4 }, new[] { pair.First.ChannelNumber, pair.Second.ChannelNumber });
            Assert.IsType<DigitalOutputChannelViewModel>(pair.First);

            Assert.IsType<DanteModuleViewModel>(box.DanteModules.Modules[0]);
            Assert.Same(((DanteModuleWithSrcViewModel)box.DanteModules.Modules[1]).SrcEnabled, box.SrcOnSecondDanteModuleEnabled);
        }
    }
}
