using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using MixedFormatBoxes.Tests;
using PRIRORA.A16_D16.ViewModels;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using AnalogueInputMode = PRIRORA.WelveZo.AnalogueInputMode;
using Xunit;

namespace A16_D16.ViewModels.Tests
{
    public class A16_D16_ViewModelTests
    {
        // The server classifies an A16.D16 at Dante device index 2 (regular 3): its view model has 16 analogue inputs,
        // of which 9 to 12 have a mic amp, 16 outputs, 8 AES pairs each way and 4 GPIs and 4 owned GPOs, a fixed
        // headroom and configurable GPIOs; input 9, in mic mode, shows the device's mic gain.
        [Fact]
        public void AnA16D16HasMicAmpsOnInputs9To12AndInput9ShowsItsMicGain()
        {
            TestMenu.Start();
            var mode = new DeviceFunction(AnalogueInputWithMicParameterId.Mode, 3, 9);
            var gain = new DeviceFunction(AnalogueInputWithMicParameterId.MicGain, 3, 9, controls: 2);
            var box = Boxes.Load<A16_D16_ViewModel>(new A16_D16_ClassificationHandler(), "A16.D16", 2, mode, gain);

            var channels = (AnalogueChannelsViewModel)box.Channels;
            Assert.Equal(new[] { 9, 10, 11, 12 }, channels.Inputs.OfType<AnalogueInputChannelWithMicViewModel>().Select(i => i.ChannelNumber));
            Assert.Equal(12, channels.Inputs.OfType<AnalogueInputChannelWithoutMicViewModel>().Count());
            Assert.Equal(16, channels.Outputs.Count);
            Assert.False(channels.AllowsHeadroomChange);
            Assert.Equal(8, box.AesChannels.AesInputPairs.Count);
            Assert.Equal(8, box.AesChannels.AesOutputPairs.Count);
            var gpio = (GpioViewModel)box.Gpio;
            Assert.Equal(4, gpio.GpioAll.Gpis.Count);
            Assert.Equal(4, gpio.GpioAll.Gpos.Count);
            Assert.True(gpio.HasOwnership);
            Assert.True(gpio.AllowsSourceAndOperatingLevelConfiguration);

            TestMenu.OnUi(() =>
            {
                mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Mic));
                gain.SendToDisplays(new RealValueEventArgs(30));
            });
            Assert.Equal(30, ((AnalogueInputChannelWithMicViewModel)channels.Inputs[8]).CurrentGain.RealValueViewModel.Value.LatestValueFromServer);
        }
    }
}
