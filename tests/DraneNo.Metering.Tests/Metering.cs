using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using DanteFacade;
using PRIRORA.DanteDotNet.Network;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using Xunit;
using Slots = PRIRORA.MeterSlotsLib.MeterSlots;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PRIRORA.DraneNo.Metering.Tests
{
    /// <summary>A client watching some of a device's channels on its own slot range.</summary>
    internal sealed class TestClient : MeteringClient
    {
        private readonly SlotRange range;
        public int Drops;

        public TestClient(DeviceId deviceId, uint slots, DanteChannelRanges channels = null)
            : base(deviceId, channels ?? DanteChannelRanges.All)
        {
            range = new SlotRange(slots);
        }

        public override SlotRange SlotRange => range;

        protected override void HandleDroppedFromServer() => Drops++;
    }

    internal sealed class OverloadHandler : IHandlesSignalOverload
    {
        public int Overloads;
        public OverloadHandler(int slot) { MeterSlotNumber = slot; }
        public int MeterSlotNumber { get; }
        public void HandleOverload() => Interlocked.Increment(ref Overloads);
        public Func<IHandlesSignalOverload, bool> ResetLatchedOverloadCallback { get; set; }
    }

    /// <summary>The program hands the network interface manager its adapters; here there are none to set up.</summary>
    internal sealed class NoAdapterConfiguration : IProvidesNetworkAdapterConfiguration
    {
        public IEnumerable<ConfigurationMode> GetConfigurationModes() => new ConfigurationMode[0];
        public event EventHandler SpecificationBecameReady { add { } remove { } }
        public bool SpecificationIsReady => false;
        public PerNetworkResources<string> GetSpecifiedNetworkAdapterNames() => null;
    }

    internal static class Meters
    {
        public static MeterValuesCache.MeterSlotContents Slot(int number) =>
            Slots.GetRawPeakOverloadValue(new MeterEntry(MeterDomain.DanteMetering, 0, number)).Value;

        /// <summary>Waits up to five seconds for the condition.</summary>
        public static bool Until(Func<bool> condition)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.ElapsedMilliseconds > 5000) return false;
                Thread.Sleep(20);
            }
            return true;
        }
    }
}
