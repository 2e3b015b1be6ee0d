using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.DraneNo.PriroraVendor.Ownership;
using PRIRORA.MadiBridge.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace MadiBridge.ViewModels.Tests
{
    /// <summary>
    /// Stands in for a function the audio server makes for a Dante device (101's DeviceControl): named after the
    /// MADI Bridge driver's (112) parameter, or derived from it (179's local ownership ".Switch"), in the Dante devices'
    /// regularity, at the device's regular (index + 1) and the channel's number (0 for the device's own); it keeps
    /// what the controls send it.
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

    public class MadiBridgeViewModelTests
    {
        // A MADI Bridge the server lists at device index 5 gets the bridge's view model, whose ownership shows the
        // device's "MadiBridge.Device.LocalOwnership", and an ownership asked for through it reaches that function;
        // its switch joins the ".Switch" function the server derives from it.
        [Fact]
        public void TheBridgesViewModelShowsItsOwnershipAndAnOwnershipAskedThroughItReachesTheDeviceFunction()
        {
            TestMenu.Start();
            var ownership = new DeviceFunction("MadiBridge.Device.LocalOwnership", 6, 0);
            var ownershipSwitch = new DeviceFunction("MadiBridge.Device.LocalOwnership.Switch", 6, 0);
            Assert.True(new MadiBridgeClassificationHandler().HandleClassificationAtIndex(new Classification("MADI Bridge", false), 5));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == 5) && ownership.Joined && ownershipSwitch.Joined));
            var owned = (MadiBridgeDeviceOwnershipViewModel)((MadiBridgeViewModel)registry.All.Single(d => d.Index == 5)).Ownership;

            // What a function shows a control on joining is lost under Mono (TestMenu): the state is shown once joined.
            // Shown again until it arrives: under load the first display can come before the control is ready for it.
            Assert.True(TestMenu.Eventually(() => { TestMenu.OnUi(() => ownership.SendToDisplays(new EnumValueEventArgs<OwnershipState>(OwnershipState.OwnedByOther))); return Equals(owned.LocalOwnership.Value, OwnershipState.OwnedByOther); }));

            owned.LocalOwnership.RequestSetValue(OwnershipState.Mine);
            Assert.True(TestMenu.Eventually(() =>
                ownership.Received.OfType<EnumValueEventArgs<OwnershipState>>().Any(e => e.EnumValue == OwnershipState.Mine)));
        }
    }
}
