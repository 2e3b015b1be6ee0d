using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.IONet.GenericControl;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.SB_32_24;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace SB_32_24.ViewModels.Tests
{
    /// <summary>The registry and the assigner are the program's one; the tests run one after another.</summary>
    public class SB_32_24_ViewModelTests
    {
        private static readonly SB_32_24_A_ClassificationHandler Boxes = new SB_32_24_A_ClassificationHandler();

        /// <summary>
        /// The function of a parameter of the box at a Dante device index, as the audio server's Dante devices host
        /// makes it: named after the parameter as 099's ParameterRangeBuilder names it (its enum's full name and the
        /// entry), in the Dante devices' regularity (179's DanteDevicesMonitor), at the device's regular (index + 1)
        /// and the channel's number (0 for the device's own).
        /// </summary>
        private static ServerFunction Function<TParameter>(int deviceIndex, int channel, TParameter parameter) where TParameter : struct =>
            new ServerFunction(new FunctionIdFactory(AssignerRegularity.DanteDevices, deviceIndex + 1, channel).Create(typeof(TParameter) + "." + parameter));

        /// <summary>
        /// The menu's SB 32.24 at the index once the registry has loaded it and the function's controls (the gain
        /// label and the gain show the mic gain) have joined it.
        /// </summary>
        private static SB_32_24_A_ViewModel Found(int deviceIndex, ServerFunction function, int controls = 1)
        {
            TestMenu.Start();
            Boxes.HandleClassificationAtIndex(new Classification("SB 32.24", false), deviceIndex);
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == deviceIndex)));
            Assert.True(TestMenu.Eventually(() => function.JoinsEnded == controls));
            return (SB_32_24_A_ViewModel)registry.All.Single(d => d.Index == deviceIndex);
        }

        // An SB 32.24 the server lists gets the box's view model, whose channel shows the mic gain the device function
        // holds, and a gain set through it reaches that function.
        [Fact]
        public void TheBoxsViewModelShowsTheDevicesMicGain_AndAGainSetThroughItReachesTheDeviceFunction()
        {
            var micGain = Function(4, 1, AnalogueInputParameterId.MicGain);
            var box = Found(4, micGain, 2);
            var gain = ((AnalogueInputChannelViewModel)box.Channels.Inputs[0]).MicViewModel.Gain.RealValueViewModel;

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

        // Every device function the view models read is one the server names after a parameter of the box (or
        // derives from one by a suffix, as the ownership switch), read in the Dante devices' regularity.
        [Fact]
        public void TheViewModelsReadTheDeviceFunctionsUnderTheNamesAndRegularityTheServerGivesThem()
        {
            var parameters = typeof(AnalogueInputParameterId).Assembly.GetTypes().Where(t => t.IsEnum)
                .SelectMany(t => Enum.GetNames(t).Select(entry => t + "." + entry)).ToArray();
            var read = typeof(SB_32_24_A_ViewModel).Assembly.GetTypes()
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Select(p => p.GetCustomAttribute<AssignableControlAttribute>()?.FunctionName).Where(name => name != null).ToArray();

            Assert.NotEmpty(read);
            Assert.All(read, name => Assert.Contains(parameters, p => name == p || name.StartsWith(p + ".")));
            Assert.All(new[] { typeof(SB_32_24_A_ViewModel), typeof(SB_32_24_B_ViewModel) },
                t => Assert.Equal(AssignerRegularity.DanteDevices, t.GetCustomAttribute<ScopeRegularityAttribute>().Value));
        }

        // The AES inputs pair up neighbours, each pair on its channel switch and mapped onto the two analogue inputs
        // (25 to 32) that the switch replaces; only the second Dante module has sample-rate conversion.
        [Fact]
        public void AesInputPairsMapOntoTheAnalogueInputsTheirSwitchReplaces_AndOnlyTheSecondDanteModuleHasSrc()
        {
            TestMenu.Start();
            SB_32_24_A_ViewModel box = null;
            TestMenu.OnUi(() => box = new SB_32_24_A_ViewModel());

            var pair = (DigitalInputChannelPairViewModel)box.AesChannels.AesInputPairs[2];
            Assert.Equal(new[] { 5, 6 }, new[] { pair.First.ChannelNumber, pair.Second.ChannelNumber });
            Assert.Same(box.ChannelSwitches.Inputs[2], pair.Switch);
            Assert.Equal(new[] { 29, 30 }, new[] { pair.SwitchMappedFirstAnalogueChannel, pair.SwitchMappedSecondAnalogueChannel });

            Assert.IsType<DanteModuleViewModel>(box.DanteModules.Modules[0]);
            Assert.Same(((DanteModuleWithSrcViewModel)box.DanteModules.Modules[1]).SrcEnabled, box.SrcOnSecondDanteModuleEnabled);
        }
    }
}
