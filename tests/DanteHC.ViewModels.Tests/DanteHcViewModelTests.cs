using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DanteHC.ViewModels;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace DanteHC.ViewModels.Tests
{
    /// <summary>
    /// Stands in for the function the audio server makes for one parameter of a Dante device (101's DeviceControl):
    /// named as the Dante HC driver (046) names the parameter, in the Dante devices' regularity, at the device's
    /// regular (index + 1) and the channel's number; it keeps what the controls send it.
    /// </summary>
    internal sealed class DeviceFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();
        private int joinsEnded;

        public DeviceFunction(string name, int regular, int channel)
            : base(name, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) { }

        /// <summary>Whether its control's join has ended (TestAssigner): what it shows the control before is lost under Mono.</summary>
        public bool Joined => Volatile.Read(ref joinsEnded) > 0;

        public void JoinEnded() => Interlocked.Increment(ref joinsEnded);

        public ValueEventArgs[] Received { get { lock (received) return received.ToArray(); } }

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    public class DanteHcViewModelTests
    {
        // A Dante HC the server lists at device index 2 gets the HC's view model, whose third GPO shows the state the
        // device's "DanteHC.GpioOutput.State" function of channel 3 holds, and a press on it reaches that function.
        [Fact]
        public void TheHcsViewModelShowsAGposStateAndAPressOnItReachesTheDeviceFunction()
        {
            TestMenu.Start();
            var state = new DeviceFunction("DanteHC.GpioOutput.State", 3, 3);
            Assert.True(new DanteHcClassificationHandler().HandleClassificationAtIndex(new Classification("DanteHC", false), 2));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == 2) && state.Joined));
            var gpo = (GpoVm)((DanteHcViewModel)registry.All.Single(d => d.Index == 2)).Gpio.GpioAll.Gpos[2];

            // What a function shows a control on joining is lost under Mono (TestMenu): the state is shown once joined.
            TestMenu.OnUi(() => state.SendToDisplays(LedValueEventArgs.On));
            Assert.True(gpo.GpOutput.BoolLedState);

            gpo.GpOutput.SendPress();
            Assert.True(TestMenu.Eventually(() => state.Received.OfType<SwitchValueEventArgs>().Any()));
        }
    }
}
