using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.LicenceManagerArgs.LicenceFeatures;
using PRIRORA.RenveliaWirelessStagebox.Driver;
using PRIRORA.RenveliaWirelessStagebox.ViewModels;
using PRIRORA.UIFramework.Assigner.Annotations;
using Xunit;

namespace RenveliaWirelessStagebox.ViewModels.Tests
{
    /// <summary>
    /// Stands in for the function the audio server makes for one parameter of a Dante device (DeviceControl, 101),
    /// named as the parameter is (the receivers' drivers, 154, name theirs by prefix and name), in the Dante devices'
    /// regularity, at the device's regular (index + 1) and the channel's number.
    /// </summary>
    internal sealed class DeviceFunction : AssignerFunction
    {
        private int joined;
        private ValueEventArgs received;

        public DeviceFunction(string parameter, int regular, int channel)
            : base(parameter, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) { }

        public bool Joined => Volatile.Read(ref joined) > 0;

        public ValueEventArgs Received => Volatile.Read(ref received);

        protected override void ControlAdded() => Interlocked.Increment(ref joined);

        protected override void Input(ValueEventArgs e) => Volatile.Write(ref received, e);
    }

    public class RenveliaWirelessStageboxViewModelTests
    {
        /// <summary>The menu's receiver at the Dante device index once the server has classified a device there.</summary>
        private static TReceiver Load<TReceiver>(DanteDeviceClassificationsHandler handler, int index, params DeviceFunction[] functions)
        {
            TestMenu.Start();
            var name = handler.GetType().GetCustomAttribute<DeviceClassificationAttribute>().Classification.Name;
            Assert.True(handler.HandleClassificationAtIndex(new Classification(name), index));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == index)));
            // What a function shows its controls on joining is lost under Mono (TestMenu); the test shows it after.
            Assert.True(TestMenu.Eventually(() => functions.All(f => f.Joined)));
            return (TReceiver)(object)registry.All.Single(d => d.Index == index);
        }

        // The AD4Q at Dante device index 4 (regular 5) shows the RF bars its second input's driver works out, and a
        // mic gain set through that input reaches the server's MicGain function of that input.
        [Fact]
        public void TheReceiversViewModelShowsTheDevicesRfBars_AndAGainSetThroughItReachesTheDeviceFunction()
        {
            var bars = new DeviceFunction("RenveliaWirelessStagebox.AudioInput.RFPowerBars", 5, 2);
            var gain = new DeviceFunction("RenveliaWirelessStagebox.AudioInput.MicGain", 5, 2);
            var input = (AxientAudioInputChannelViewModel)Load<AD4Q_ViewModel>(new AD4Q_ClassificationHandler(), 4, bars, gain).Channels.Inputs[1];
            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(TestMenu.Eventually(() => { TestMenu.OnUi(() => bars.SendToDisplays(new RealValueEventArgs(4))); return input.RfPowerLevel.RealAsIntValue == 4; }));

            input.CurrentGain.RealValueViewModel.RequestSetInServer(30);
            Assert.True(TestMenu.Eventually(() => (gain.Received as RealValueEventArgs)?.RealValue == 30));
        }

        // Each receiver the server classifies gets its model's view model, in the Dante devices' regularity, with the
        // inputs and outputs its driver builds (numbered from 1); its connection asks for the licence its driver
        // checks (not "none", which the set-up screen takes as needing no licence), and no licence grants it.
        [Fact]
        public void EachReceiverHasItsDriversChannelsAndNeedsTheLicenceItsDriverChecks_WhichNoneGrants()
        {
            var receivers = new (DanteDeviceClassificationsHandler Handler, Type Driver)[]
            {
                (new AD4D_ClassificationHandler(), typeof(AD4D_DeviceDriver)), (new AD4Q_ClassificationHandler(), typeof(AD4Q_DeviceDriver)),
                (new ULXD4D_ClassificationHandler(), typeof(ULXD4D_DeviceDriver)), (new ULXD4Q_ClassificationHandler(), typeof(ULXD4Q_DeviceDriver)),
            };
            for (var i = 0; i < receivers.Length; i++)
            {
                var receiver = Load<RenveliaWirelessStagebox_ViewModel>(receivers[i].Handler, 10 + i);
                var spec = receivers[i].Driver.GetCustomAttribute<DeviceSpecificationAttribute>();
                var channels = ((IHasChannels)receiver).Channels;
                Assert.Equal(receivers[i].Driver.GetCustomAttribute<DeviceClassificationAttribute>().Classification.Name,
                    receiver.GetType().GetCustomAttribute<DeviceClassificationAttribute>().Classification.Name);
                Assert.Equal(AssignerRegularity.DanteDevices, receiver.GetType().GetCustomAttribute<ScopeRegularityAttribute>().Value);
                Assert.Equal(Enumerable.Range(1, spec.AudioInputCount), channels.Inputs.Select(c => c.ChannelNumber));
                Assert.Equal(Enumerable.Range(1, spec.AudioOutputCount), channels.Outputs.Select(c => c.ChannelNumber));

                Assert.Equal(LicensedFeature.RemoteControl, receiver.RequiredLicenceForConnection);
                Assert.False(LicensedFeaturesProviderRegistry.Instance.IsFeatureLicensed(receiver.RequiredLicenceForConnection));
            }
        }

        // Every channel control binds a function the server makes for a parameter the receivers' channel drivers build.
        [Fact]
        public void EveryChannelControlBindsAParameterTheChannelDriversBuild()
        {
            var slot = new Slot(new SubHost(new Host("Receiver", new DeviceID("rx"), new Classification("AD4D")), 1, "Audio"), 1, "Channels", Arrangement.Full);
            var drivers = new AudioChannel[]
            {
                AxientAudioInputChannelDriver.BuildRange(slot, 1, 1, null)[0], AxientAudioOutputChannelDriver.BuildRange(slot, 1, 1, null)[0],
                ULXD_AudioInputChannelDriver.BuildRange(slot, 1, 1, null)[0], ULXD_AudioOutputChannelDriver.BuildRange(slot, 1, 1, null)[0],
            };
            var built = drivers.SelectMany(d => { d.BuildParameters(null); return d.DeviceParameters.Select(p => p.Name); }).ToList();

            var bound = typeof(RenveliaWirelessStagebox_ViewModel).Assembly.GetTypes().Where(t => t.Name.Contains("Channel"))
                .SelectMany(t => t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                .Select(p => p.GetCustomAttribute<AssignableControlAttribute>()?.FunctionName).Where(n => n != null).ToList();

            Assert.Contains("RenveliaWirelessStagebox.AudioInput.RFPowerBars", bound);
            Assert.Empty(bound.Except(built));
        }

        // Setting a channel selection only ever clears it: nothing without reset, and each flag clears its own side.
        [Fact]
        public void SetSelectedChannelOnlyClearsTheFlaggedSideOnReset()
        {
            TestMenu.Start();
            foreach (var build in new Func<IChannelsVm>[] { () => new AxientAudioChannelsViewModel(2, 1), () => new ULXD4_AudioChannelsViewModel(2, 1) })
            {
                IChannelsVm channels = null;
                TestMenu.OnUi(() => channels = build());
                channels.SelectedInputChannel = channels.Inputs[1];
                channels.SelectedOutputChannel = channels.Outputs[0];

                channels.SetSelectedChannel(true, true, false);
                Assert.Same(channels.Inputs[1], channels.SelectedInputChannel);

                channels.SetSelectedChannel(false, true, true);
                Assert.Same(channels.Inputs[1], channels.SelectedInputChannel);
                Assert.Null(channels.SelectedOutputChannel);
            }
        }
    }
}
