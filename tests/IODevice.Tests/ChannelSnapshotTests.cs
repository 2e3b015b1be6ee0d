using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.IODevice.Snapshotting;
using Snapshot = PRIRORA.IODevice.Snapshotting.Snapshot;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using Xunit;

namespace PRIRORA.IODevice.Tests
{
    public enum TestSubHost { Main }

    /// <summary>A channel whose gain is saved in the device's snapshot.</summary>
    internal sealed class GainChannel : DeviceIO, ISnapshottable
    {
        public GainChannel(Io io) : base(io) { }
        public int Gain;
        public Dictionary<object, object> TakeSnapshot() => new Dictionary<object, object> { { "Gain", Gain } };
        public bool ApplySnapshot(Snapshot snapshot) => snapshot.GetValue("Gain", out Gain);
    }

    internal sealed class GainChannelsBuilder : DeviceIOBuilder
    {
        public override DeviceIO[] BuildDeviceIO(IoFamilyProfile profile) =>
            new DeviceIO[] { new GainChannel(new Io(profile.Slot, 1, profile.IoStyle, "1", Signals.Audio, 1)) };
    }

    public class ChannelSnapshotTests
    {
        // The settings of a device's inputs and outputs are saved by sub host, style and channel
        // number, and recalled onto the channels at the same place.
        [Fact]
        public void ChannelSettingsAreSavedAndRecalled()
        {
            var host = new Host("Stage box", new DeviceID("serial-1"), new Classification("SB"));
            var channels = new DeviceIOCollection(new SubHost(host, 1, "I/O"), new GainChannelsBuilder());
            ((GainChannel)channels.GetInput(0)).Gain = 6;
            ((GainChannel)channels.GetOutput(0)).Gain = -3;

            var saved = new Lookup<TestSubHost, ChannelsSnapshotLookup>(() => new ChannelsSnapshotLookup());
            saved.AddSnapshotsOfChannels(new Dictionary<TestSubHost, DeviceIOCollection> { { TestSubHost.Main, channels } });
            ((GainChannel)channels.GetInput(0)).Gain = 0;
            ((GainChannel)channels.GetOutput(0)).Gain = 0;

            IoDeviceSnapshottingExtensions.ApplySnapshotToChannels(subHost => channels, saved);
            Assert.Equal(6, ((GainChannel)channels.GetInput(0)).Gain);
            Assert.Equal(-3, ((GainChannel)channels.GetOutput(0)).Gain);
        }

        // Settings read back from their stored form still take a channel of a style they did
        // not hold.
        [Fact]
        public void StoredSettingsReadBackTakeANewChannel()
        {
            var serializer = new DataContractSerializer(typeof(ChannelsSnapshotLookup), Lookup.GetKnownTypes());
            var stored = new MemoryStream();
            serializer.WriteObject(stored, new ChannelsSnapshotLookup());
            stored.Position = 0;
            var readBack = (ChannelsSnapshotLookup)serializer.ReadObject(stored);

            readBack.Update(IoStyle.Input, channels => channels.Update(1, snapshot => snapshot.UpdateValue("Gain", 6)));
            Assert.True(readBack.HasData);
        }
    }
}
