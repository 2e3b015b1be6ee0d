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
    internal sealed class DeviceFunction : AssignerFunction
    {
        private readonly List<ValueEventArgs> received = new List<ValueEventArgs>();
        private int joined;

        public DeviceFunction(Enum parameter, int regular, int channel) : this(parameter.GetType() + "." + parameter, regular, channel) { }

        public DeviceFunction(string name, int regular, int channel)
            : base(name, AssignerRegularity.DanteDevices, regular, channel, DisplayAs.TextBox) { }

        public bool Joined => Volatile.Read(ref joined) > 0;

        public ValueEventArgs[] Received { get { lock (received) return received.ToArray(); } }

        protected override void ControlAdded() => Interlocked.Increment(ref joined);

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
