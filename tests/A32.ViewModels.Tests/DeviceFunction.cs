using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DraneNo.IODevice.ViewModels.Tests;
using PRIRORA.AssignerLib;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace MixedFormatBoxes.Tests
{
    /// <summary>
    /// Stands in for the function the audio server makes for one parameter of a Dante device (DeviceControl, 101):
    /// named as its ParameterRangeBuilder (099) names the parameter (the enum's full type name, a dot, the member), or
    /// by the name of a device-wide function ("DeviceSampleRate", 179); regular: the device's, index: the channel's.
    /// </summary>
    internal sealed class DeviceFunction : AssignerFunction, IEndsJoins
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();
        private readonly int controls;
        private int joinsEnded;

        public DeviceFunction(Enum parameter, int regular, int channel, int controls = 1) : this(parameter.GetType() + "." + parameter, regular, channel, controls) { }

        public DeviceFunction(string name, int regular, int channel, int controls = 1)
            : base(name, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) => this.controls = controls;

        /// <summary>Whether the joins of its controls (as many as given) have ended (TestAssigner): what it shows them before is lost under Mono.</summary>
        public bool Joined => Volatile.Read(ref joinsEnded) == controls;

        public void JoinEnded() => Interlocked.Increment(ref joinsEnded);

        public ValueEventArgs[] Received { get { lock (received) return received.ToArray(); } }

        protected override void Input(ValueEventArgs e) { lock (received) received.Add(e); }
    }

    internal static class Boxes
    {
        /// <summary>
        /// Loads the box that the handler makes at the Dante device index, as the menu does when the server classifies a
        /// device there, and waits until the functions' controls have joined them.
        /// </summary>
        public static T Load<T>(DanteDeviceClassificationsHandler handler, string classification, int index, params DeviceFunction[] functions)
            where T : DanteDeviceViewModel
        {
            Assert.True(handler.HandleClassificationAtIndex(new Classification(classification), index));
            var registry = DanteDevicesRegistryViewModel.Instance;
            Assert.True(TestMenu.Eventually(() => registry.All.Any(d => d.Index == index)));
            // What a function shows its controls on joining is lost under Mono (TestMenu); the test shows it after.
            Assert.True(TestMenu.Eventually(() => functions.All(f => f.Joined)));
            return (T)registry.All.Single(d => d.Index == index);
        }
    }
}
