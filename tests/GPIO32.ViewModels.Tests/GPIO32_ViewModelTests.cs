using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using MixedFormatBoxes.Tests;
using PRIRORA.GPIO32.ViewModels;
using PRIRORA.MixedFormatStageBox;
using PRIRORA.MixedFormatStageBox.ViewModels;
using PRIRORA.NetworkTypes;
using Xunit;

namespace GPIO32.ViewModels.Tests
{
    public class GPIO32_ViewModelTests
    {
        // The server classifies a GPIO32 at Dante device index 3 (regular 4): its view model has 32 GPIs and 32 owned
        // GPOs; GPI 32 lit by the device shows lit, and GPO 1 switched on reaches GPO 1's State function.
        [Fact]
        public void AGpio32ShowsItsLastInputAndAnOutputSwitchedOnReachesTheDevice()
        {
            TestMenu.Start();
            var gpi = new DeviceFunction(GpioInputParameterId.State, 4, 32);
            var gpo = new DeviceFunction(GpioOutputParameterId.State, 4, 1);
            var box = Boxes.Load<GPIO32_ViewModel>(new GPIO32_ClassificationHandler(), "GPIO32", 3, gpi, gpo);

            var gpio = box.Gpio.GpioAll;
            Assert.Equal(32, gpio.Gpis.Count);
            Assert.Equal(32, gpio.Gpos.Count);
            Assert.True(box.Gpio.HasOwnership);

            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(TestMenu.Eventually(() => { TestMenu.OnUi(() => gpi.SendToDisplays(LedValueEventArgs.On)); return ((GpioInputViewModel)gpio.Gpis[31]).GpInput.BoolLedState; }));

            ((GpioOutputViewModel)gpio.Gpos[0]).GpOutput.SendOn();
            Assert.True(TestMenu.Eventually(() => gpo.Received.OfType<SwitchValueEventArgs>().Any(e => e.SwitchValue == SwitchEventType.On)));
        }
    }
}
