using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RedNetStageBox.ViewModels;
using Xunit;

namespace RedNetStageBox.ViewModels.Tests
{
    /// <summary>
    /// Stands in for the function the audio server makes for one parameter of a Dante device (101's DeviceControl):
    /// named as the MP8R driver (135) names the parameter ("MP8R." and its name), in the Dante devices' regularity, at
    /// the device's regular (index + 1) and the channel's number; it keeps what the controls send it.
    /// </summary>
    internal sealed class DeviceFunction : AssignerFunction
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();
        private int joined;

        public DeviceFunction(string name, int regular, int channel)
            : base(name, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) { }

        public bool Joined => Volatile.Read(ref joined) > 0;

        public ValueEventArgs[] Received { get { lock (received) return received.ToArray(); } }

        protected override void ControlAdded() => Interlocked.Increment(ref joined);

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    public class Mp8rViewModelTests
    {
        // An MP8R the server lists at device index 3 gets the MP8R's view model, whose third input shows the mic gain
        // the device's "MP8R.MicGain" function of channel 3 holds, and a gain set through it reaches that function.
        // (Unlicensed, the driver keeps the parameter behind that function read-only; that stays with 135.)
        [Fact]
        public void TheMp8rsViewModelShowsAnInputsMicGainAndAGainSetThroughItReachesTheDeviceFunction()
        {
            TestMenu.Start();
            var micGain = new DeviceFunction("MP8R.MicGain", 4, 3);
            Assert.True(new MP8R_ClassificationHandler().HandleClassificationAtIndex(new Classification("MP8R", false), 3));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == 3) && micGain.Joined));
            var input = (InputChannelViewModel)((MP8R_ViewModel)registry.All.Single(d => d.Index == 3)).Channels.Inputs[2];

            // What a function shows a control on joining is lost under Mono (TestMenu): the gain is shown once joined.
            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(TestMenu.Eventually(() => { TestMenu.OnUi(() => micGain.SendToDisplays(new RealValueEventArgs(40))); return Equals(input.RealValVm.LatestValueFromServer, 40.0); }));

            input.CurrentGain.RealValueViewModel.RequestSetInServer(50);
            Assert.True(TestMenu.Eventually(() => micGain.Received.OfType<RealValueEventArgs>().Any(e => e.RealValue == 50)));
        }
    }
}
