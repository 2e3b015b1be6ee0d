using System.Collections.Generic;
using System.Linq;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.NetworkTypes;
using Xunit;
using static DanteStageBoxGUI.ViewModels.Tests.Devices;
using static DraneNo.IODevice.ViewModels.Tests.TestMenu;

namespace DanteStageBoxGUI.ViewModels.Tests
{
    public class StageBoxViewModelTests
    {
        /// <summary>The menu's handler of the 8 I/O stage boxes, as its start creates it.</summary>
        private static readonly EightInOutStageBoxClassificationHandler EightInOut = new EightInOutStageBoxClassificationHandler();

        private const string EightInOutBox = "8 I/O Dante Stage Box";

        private static EightInOutStageBoxViewModel Box(int index)
        {
            Assert.NotNull(EightInOut);
            return Device<EightInOutStageBoxViewModel>(index, EightInOutBox);
        }

        // An 8 I/O stage box at a device index gets, in the setup menu, the 8 I/O stage box view model; its controls
        // join the box's functions (those of regular index + 1, a channel's at its number): it shows the box's name
        // and a channel's mute, and a mute pressed on it goes to the box's function.
        [Fact]
        public void TheBoxsViewModelShowsTheBoxsValuesAndSendsAChangeToIt()
        {
            Start();
            var name = new ServerFunction("DeviceName", 2, outputValid: OutputValidity.NoHardware);
            var mute = new ServerFunction("DanteStageBox.AnalogueInput.Mute", 2, 3);
            var box = Box(1);
            var input = (InputChannelVm)box.Channels.Inputs[2];
            Assert.True(Eventually(() => name.JoinsEnded == 1 && mute.JoinsEnded == 1));

            // What a function shows a control on joining is lost under Mono (TestMenu): the name is shown once the joins have ended.
            OnUi(() =>
            {
                name.SetOutputValidity(OutputValidity.Valid);
                name.SendToDisplays(new StringListValueEventArgs(new List<string> { "Stage left" }));
                mute.SendToDisplays(LedValueEventArgs.On);
            });
            Assert.True(Eventually(() => box.IsValid));
            Assert.Equal("Net I/O SB 8.8 - Stage left", box.DisplayName);
            Assert.True(input.Mute.BoolLedState);

            input.Mute.SendPress();
            Assert.True(Eventually(() => mute.Received.OfType<SwitchValueEventArgs>().Any()));
        }

        // An input's current gain follows the mode the box reports for it: none before it reports one, then the line
        // gain in line mode and the mic gain in mic mode, each change announced to the view.
        [Fact]
        public void AnInputsCurrentGainFollowsTheModeTheBoxReports()
        {
            Start();
            var mode = new ServerFunction("DanteStageBox.AnalogueInput.Mode", 3, 1);
            var input = (InputChannelVm)Box(2).Channels.Inputs[0];
            var announced = new List<string>();
            input.PropertyChanged += (s, e) => announced.Add(e.PropertyName);
            Assert.Null(input.CurrentGain);
            Assert.True(Eventually(() => mode.JoinsEnded == 1));

            OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Line)));
            Assert.Same(input.LineViewModel.Gain, input.CurrentGain);
            Assert.Same(input.LineViewModel.GainLabel, input.CurrentGainLabel);
            Assert.Contains("CurrentGain", announced);

            OnUi(() => mode.SendToDisplays(new EnumValueEventArgs<AnalogueInputMode>(AnalogueInputMode.Mic)));
            Assert.Same(input.MicViewModel.Gain, input.CurrentGain);
            Assert.Same(input.MicViewModel.Gain.RealValueViewModel.Value, input.RealValVm);
        }

        // Outputs are told apart from inputs: output 1's mute joins the box's analogue output mute of channel 1, not
        // input 1's, and the box's GPI outputs and device-wide switches join their own functions.
        [Fact]
        public void OutputsGpiosAndTheDeviceJoinTheirOwnFunctions()
        {
            Start();
            var inputMute = new ServerFunction("DanteStageBox.AnalogueInput.Mute", 4, 1);
            var outputMute = new ServerFunction("DanteStageBox.AnalogueOutput.Mute", 4, 1);
            var gpo = new ServerFunction("DanteStageBox.GpioOutput.State", 4, 4);
            var level = new ServerFunction("DanteStageBox.Device.OperatingLevel", 4);
            var box = Box(3);
            Assert.True(Eventually(() => inputMute.Joined && outputMute.Joined && gpo.Joined && level.Joined));

            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(Eventually(() => { OnUi(() => outputMute.SendToDisplays(LedValueEventArgs.On)); return ((OutputChannelVm)box.Channels.Outputs[0]).Mute.BoolLedState; }));
            Assert.False(((InputChannelVm)box.Channels.Inputs[0]).Mute.BoolLedState);
            Assert.Equal(new[] { 15, 18, 20, 22, 24 }, box.OperatingLevel.SupportedValues);
        }
    }
}
