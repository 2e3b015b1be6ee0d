using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using MixedFormatBoxes.Tests;
using PRIRORA.A32.ViewModels;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using Xunit;

namespace A32.ViewModels.Tests
{
    public class A32ViewModelTests
    {
        // The server classifies an A32 at Dante device index 1 (regular 2): the menu builds its view model with 32
        // plain line inputs and 32 outputs, shows the device's operating level, and a mute switched on its last input
        // reaches that input's Mute function.
        [Fact]
        public void AnA32ShowsItsOperatingLevelAndAMuteSwitchedOnReachesTheDevice()
        {
            TestMenu.Start();
            var level = new DeviceFunction(DeviceParameterId.OperatingLevel, 2, 0);
            var mute = new DeviceFunction(AnalogueInputParameterId.Mute, 2, 32);
            var box = Boxes.Load<A32_ViewModel>(new A32_ClassificationHandler(), "A32", 1, level, mute);

            Assert.Equal(Enumerable.Range(1, 32), box.Channels.Inputs.OfType<AnalogueInputChannelWithoutMicViewModel>().Select(i => i.ChannelNumber));
            Assert.Equal(32, box.Channels.Outputs.Count);

            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(TestMenu.Eventually(() => { TestMenu.OnUi(() => level.SendToDisplays(new RealValueEventArgs(18))); return box.OperatingLevel.Value.RealAsIntValue == 18; }));

            ((AnalogueInputChannelWithoutMicViewModel)box.Channels.Inputs[31]).Mute.SendOn();
            Assert.True(TestMenu.Eventually(() => mute.Received.OfType<SwitchValueEventArgs>().Any(e => e.SwitchValue == SwitchEventType.On)));
        }
    }
}
