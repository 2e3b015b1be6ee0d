using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.BulkIO.Tests;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.Severity;
using Xunit;

namespace PRIRORA.BulkIO.GenericControl.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();

        /// <summary>A control assigned to the function with the given id.</summary>
        public static Control Assign(string name, int regular, int index)
        {
            var control = new Control(name + regular + "." + index);
            Instance.AssignById(control, new FunctionId(name, AssignerRegularity.BulkIO, regular, index), AssignerFunctionLocation.Local);
            return control;
        }
    }

    /// <summary>A control that records what its function shows.</summary>
    internal sealed class Control : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public Control(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }

        public ValueEventArgs Shown => Displays[Displays.Count - 1];
    }

    /// <summary>The show's project: the functions' showfile settings register with it and nothing else is asked.</summary>
    internal sealed class TestProjectClient : IProjectClient
    {
        public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false) { }
        public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes) { }
        public IEnumerable<string> GetPermanentProjectItemsNames() => throw new NotSupportedException();
        public void LoadProjectItem(string projectItemName, byte[] projectItemWithData) => throw new NotSupportedException();
        public void WaitForLoadCompletion(string projectItemName) => throw new NotSupportedException();
        public void CheckProjectItemDataVersion(string projectItemName, byte[] dataBytes) => throw new NotSupportedException();
        public void WaitForSafeShutdownCompletion(string projectItemName) => throw new NotSupportedException();
        public byte[] SaveProjectItem(string projectItemName, SaveRequestDataMode mode) => throw new NotSupportedException();
        public void ClearProjectItem(string projectItemName) => throw new NotSupportedException();
        public void SafeShutdownProjectItem(string projectItemName) => throw new NotSupportedException();
        public void NotifyCommandModeChange(CommandMode mode) => throw new NotSupportedException();
        public void SetInteractiveGcMode() => throw new NotSupportedException();
        public void SetLowLatencyGcMode() => throw new NotSupportedException();
        public void ClearUnsavedStatusFlag(string projectItemName) => throw new NotSupportedException();
        public bool GetUnsavedStatus(string projectItemName) => throw new NotSupportedException();
        public IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests) => throw new NotSupportedException();
        public bool WaitForInitialClientRestore(TimeSpan maxWaitTime) => throw new NotSupportedException();
    }

    /// <summary>A main DSP core's MADI card (as 111's buffer card): its ports are main and backup in turn.</summary>
    internal sealed class MainCoreMadiCard : MadiPortRangeDriver
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("BulkIO.GenericControl.Tests.MadiCard");

        public MainCoreMadiCard(int index, IEnumerable<MadiConnector> connectors)
            : base(index, connectors.Select((connector, position) =>
                (PrimaryMadiPortDriver)new MainDspCorePrimaryMadiPortDriver(new MadiPortNetDomains(connector, position), null) { IndexOnHost = position }),
                RedundancyRank.Main)
        {
            Regularity = AssignerRegularity.BulkIO;
            Name = "MADI " + index;
        }

        public override string ShortClassification => "MADI";
        public override SeverityTraceSource Trace => trace;

        public MadiPortDriver Port(int index) => GetPrimaryMadiPort((uint)index);
    }

    public class MadiPortControlsTests
    {
        static MadiPortControlsTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
            new SystemSettingsViewer();
            new GenericStorageProjectItemDictionary(new TestProjectClient());
        }

        /// <summary>A card whose port controls are made as the server's bulk I/O controller makes them.</summary>
        private static MadiPortRangeController StartCard(MadiClock clock, int cardIndex, params int[] connectorIndices)
        {
            var controller = new MadiPortRangeController(new MainCoreMadiCard(cardIndex, MadiFixture.Connectors(clock, connectorIndices)));
            controller.InitControl();
            return controller;
        }

        // A card's port functions are made when its controller starts: redundancy switched on from
        // a control reaches the main port's driver and its backup port follows, the port's
        // redundancy and sample rate are shown, and a port whose redundancy is changed behind the
        // switch's back is put back in step with it.
        [Fact]
        public void ARedundancySwitchFromAControlReachesTheMadiPorts()
        {
            var clock = new MadiClock(SampleRate.Rate48KHZ);
            var card = StartCard(clock, 0, 0, 1).MadiPortRangeDriver;
            var main = card.PrimaryMadiPortDrivers.ElementAt(0);
            var backup = card.PrimaryMadiPortDrivers.ElementAt(1);
            var redundancy = TestAssigner.Assign("MainDspCore.PortRedundancyEnabledState", 1, 1);
            var shown = TestAssigner.Assign("MainDspCore.ActiveRedundantPort", 1, 1);
            var sampleRate = TestAssigner.Assign("MainDspCore.PortSampleRate", 1, 2);

            redundancy.Send(BoolValueEventArgs.True);

            Assert.True(main.Redundancy.IsEnabled);
            Assert.True(backup.Redundancy.IsEnabled);
            Assert.True(((RedundancyValueEventArgs)shown.Shown).Redundancy.IsEnabled);

            main.RequestSetRedundancyEnabled(false);
            Assert.True(main.Redundancy.IsEnabled);

            clock.Set(SampleRate.Rate96KHZ);
            Assert.Equal(SampleRate.Rate96KHZ, ((EnumValueEventArgs<SampleRate>)sampleRate.Shown).EnumValue);
        }

        // The backup port's switch works the pair too: its value goes to the main port's switch
        // once, without coming back, and both ports change together.
        [Fact]
        public void TheBackupPortsSwitchAlsoSwitchesTheMainPort()
        {
            var ports = StartCard(new MadiClock(SampleRate.Rate48KHZ), 1, 2, 3).MadiPortRangeDriver.PrimaryMadiPortDrivers.ToArray();
            var backupSwitch = TestAssigner.Assign("MainDspCore.PortRedundancyEnabledState", 2, 2);

            backupSwitch.Send(BoolValueEventArgs.True);
            Assert.True(ports[0].Redundancy.IsEnabled && ports[1].Redundancy.IsEnabled);

            backupSwitch.Send(BoolValueEventArgs.False);
            Assert.False(ports[0].Redundancy.IsEnabled || ports[1].Redundancy.IsEnabled);
        }

        // A port whose redundancy is fixed on (read-only) shows its redundancy switch on.
        [Fact]
        public void AFixedOnRedundancyShowsItsSwitchOn()
        {
            var main = StartCard(new MadiClock(SampleRate.Rate48KHZ), 3, 6, 7).MadiPortRangeDriver.PrimaryMadiPortDrivers.First();
            var redundancy = TestAssigner.Assign("MainDspCore.PortRedundancyEnabledState", 4, 1);

            main.ConfigureRedundancy(RedundancyScheme.Mirrored, isReadOnly: true, enable: true);

            Assert.Equal(LedStatus.On, ((LedValueEventArgs)redundancy.Shown).LedStatus);
        }

        // A card counts as changed only once a snapshot read after a change differs from the one
        // last marked unchanged (reading the same configuration again is no change); a snapshot
        // that names one port twice is refused whole.
        [Fact]
        public void ACardCountsAsChangedOnlyWhenItsSnapshotDiffers()
        {
            var card = StartCard(new MadiClock(SampleRate.Rate48KHZ), 2, 4, 5);
            var redundancy = TestAssigner.Assign("MainDspCore.PortRedundancyEnabledState", 3, 1);

            Assert.False(card.CurrentSnapshot.PortConfigurations[0].Redundancy.IsEnabled);
            Assert.False(card.DataChanged);

            redundancy.Send(BoolValueEventArgs.True);
            Assert.False(card.DataChanged);
            Assert.True(card.CurrentSnapshot.PortConfigurations[0].Redundancy.IsEnabled);
            Assert.True(card.DataChanged);
            card.ResetDataChanged();
            Assert.False(card.DataChanged);

            var twice = new CardConfiguration(2, "MADI 2", new[] { new PortConfiguration(0), new PortConfiguration(0) });
            Assert.Throws<ArgumentException>(() => card.LoadSnapshot(twice));
        }
    }
}
