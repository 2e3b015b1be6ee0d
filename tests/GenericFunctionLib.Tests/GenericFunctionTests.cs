using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using Xunit;

namespace GenericFunctionLib.Tests
{
    /// <summary>The one assigner a process may hold, shared by every test.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    internal sealed class RecordingControl : EventAssignerControl
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();

        public RecordingControl(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
        }
    }

    /// <summary>A level with a knob, as the programs build theirs: storage and grouping chosen by the maker.</summary>
    internal sealed class Level : RealGenericFunction
    {
        public Level(string name, Func<Level, GenericStorage> storage = null, Func<Level, GenericGrouping> grouping = null)
            : base(new RealValueEventArgs(0), -10, 10)
        {
            SetFunctions(new KnobGenericAssignerFunction(name, AssignerRegularity.Global, 0, 0, DisplayAs.dB, new[] { name }, this),
                storage?.Invoke(this) ?? new NoGenericStorage(this),
                grouping?.Invoke(this) ?? new NoGenericGrouping(this));
        }

        public double Shown => CurrentRealValue.RealValue;

        protected override void UpdateHardware() { }
    }

    /// <summary>The project side: takes the items that storages register.</summary>
    internal sealed class TestProjectClient : IProjectClient
    {
        public readonly List<IProjectItem> Items = new List<IProjectItem>();
        public readonly List<Type> KnownTypes = new List<Type>();

        public void AddProjectItem(IProjectItem projectItem, MementoSerializationScheme defaultSerializationScheme, bool datalessItem = false)
        {
            Items.Add(projectItem);
        }

        public void AddDataContractLz4Serialization(IProjectItem item, List<Type> knownTypes)
        {
            KnownTypes.AddRange(knownTypes);
        }

        // The rest of the project link: not used by these tests.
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
        public bool WaitForInitialClientRestore(TimeSpan maxWaitTime) => throw new NotSupportedException();
        public void ClearUnsavedStatusFlag(string projectItemName) => throw new NotSupportedException();
        public bool GetUnsavedStatus(string projectItemName) => throw new NotSupportedException();
        public IEnumerable<ItemStatusData> GetAllProjectItemsStatus(bool mergeRequests) => throw new NotSupportedException();
    }

    /// <summary>The automation side's snapshot: a list of the mementos stored into it.</summary>
    internal sealed class TestSnapshot : List<ISnapshotMemento>, ISnapshot
    {
        public void AddList(IEnumerable<ISnapshotMemento> mementoes) => AddRange(mementoes);
        public object Clone() => throw new NotSupportedException();
        public void RollUp(ISnapshot rollSnap, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs, bool excludeRegular, bool combineMode) => throw new NotSupportedException();
        public ISnapshotMemento FindWithSameIdentity(ISnapshotMemento memento, bool excludeRegular) => Find(m => m.SameIdentity(memento, excludeRegular));
        public void RemoveList(IEnumerable<ISnapshotMemento> mementoes) => throw new NotSupportedException();
        public void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch) => throw new NotSupportedException();
    }

    public class GenericFunctionTests
    {
        static GenericFunctionTests()
        {
            GC.KeepAlive(TestAssigner.Instance);
        }

        [Fact]
        public void KnobInputSetsTheFunctionWithinItsRangeAndTheControlShowsIt()
        {
            var level = new Level("KnobLevel");
            var control = new RecordingControl("KnobLevelControl");
            TestAssigner.Instance.AssignById(control, level.GenericAssignerFunction.Id, AssignerFunctionLocation.Local);

            control.Send(new RealValueEventArgs(4));
            control.Send(new RealValueEventArgs(25));

            Assert.Equal(10, level.Shown);
            var shown = control.Displays.ConvertAll(d => ((RealValueEventArgs)d).RealValue);
            Assert.Equal(new[] { 4.0, 10.0 }, shown.GetRange(shown.Count - 2, 2));
        }

        [Fact]
        public void APressTogglesTheSwitchAndItsLinkedSwitchesFollowItsState()
        {
            var pressed = new SwitchBoolGenericFunction("LinkedA", AssignerRegularity.Global, 0, 0, new[] { "A" });
            var linked = new SwitchBoolGenericFunction("LinkedB", AssignerRegularity.Global, 0, 0, new[] { "B" });
            var group = new LinkGroup();
            group.AddFunction(pressed.GenericAssignerFunction);
            group.AddFunction(linked.GenericAssignerFunction);
            var control = new RecordingControl("LinkedAControl");
            TestAssigner.Instance.AssignById(control, pressed.GenericAssignerFunction.Id, AssignerFunctionLocation.Local);

            control.Send(SwitchValueEventArgs.Press);
            Assert.True(pressed.CurrentBoolValue.BoolValue);
            Assert.True(linked.CurrentBoolValue.BoolValue);
            Assert.Equal(LedStatus.On, ((LedValueEventArgs)control.Displays[control.Displays.Count - 1]).LedStatus);

            control.Send(SwitchValueEventArgs.Press);
            Assert.False(linked.CurrentBoolValue.BoolValue);
            Assert.Equal(LedStatus.Off, ((LedValueEventArgs)control.Displays[control.Displays.Count - 1]).LedStatus);
        }

        [Fact]
        public void ASlaveFollowsItsMastersMovesByOffsetAndKeepsItsOwnValue()
        {
            var master = new Level("OffsetMaster", grouping: f => new OffsetRelativeMasterSlaveGenericGrouping(f));
            var slave = new Level("OffsetSlave", grouping: f => new OffsetRelativeMasterSlaveGenericGrouping(f));
            slave.SetValue(new RealValueEventArgs(2));
            master.SetValue(new RealValueEventArgs(-1));

            ((MasterSlaveGenericGrouping)slave.GenericGrouping).AddMaster(master, preserveValue: true);
            master.SetValue(new RealValueEventArgs(3));

            Assert.Equal(6, slave.Shown);

            // Moving the slave while grouped sets its own value less the master's offset; the
            // display is still held to the range.
            slave.SetValue(new RealValueEventArgs(9));
            master.SetValue(new RealValueEventArgs(10));
            Assert.Equal(10, slave.Shown);

            ((MasterSlaveGenericGrouping)slave.GenericGrouping).RemoveMaster(master);
            Assert.Equal(5, slave.Shown);
            Assert.Empty(((MasterSlaveGenericGrouping)master.GenericGrouping).GetSlaveFunctions());

            // With the master down at minus infinity, a move of the slave still sets its own value.
            master.SetGroupedMinMax(double.NegativeInfinity, 10);
            ((MasterSlaveGenericGrouping)slave.GenericGrouping).AddMaster(master, preserveValue: true);
            master.SetValue(new RealValueEventArgs(double.NegativeInfinity));
            slave.SetValue(new RealValueEventArgs(4));
            ((MasterSlaveGenericGrouping)slave.GenericGrouping).RemoveMaster(master);
            Assert.Equal(4, slave.Shown);
        }

        [Fact]
        public void AFactorSlaveGroupedToAMasterAtZeroKeepsItsValueWhenTheMasterMoves()
        {
            var master = new Level("FactorMaster", grouping: f => new FactorRelativeMasterSlaveGenericGrouping(f));
            var slave = new Level("FactorSlave", grouping: f => new FactorRelativeMasterSlaveGenericGrouping(f));
            slave.SetValue(new RealValueEventArgs(2));

            ((MasterSlaveGenericGrouping)slave.GenericGrouping).AddMaster(master, preserveValue: true);
            master.SetValue(new RealValueEventArgs(3));

            Assert.Equal(2, slave.Shown);
        }

        [Fact]
        public void ASnapshotStoresTheValueAndItsRecallFromTheWirePlaysItBack()
        {
            var level = new Level("SnapLevel", f => new SnapshotStorageGenericStorage(f, AutoSection.chanFader));
            var snapshottable = (ISnapshottable)level.GenericStorage;
            var snapshot = new TestSnapshot();
            level.SetValue(new RealValueEventArgs(5));
            snapshottable.StoreInSnapshot(snapshot, StoreMode.StoreNewCurrent, null);
            level.SetValue(new RealValueEventArgs(0));
            // A value at init is not stored: the recall of a snapshot without it plays init.
            snapshottable.StoreInSnapshot(snapshot, StoreMode.StoreNewDefault, null);
            level.SetValue(new RealValueEventArgs(-3));

            var recalled = ProtoBuf.Serializer.DeepClone((SnapshotStorageGenericStorage.SnapshotGenericStorageMemento)Assert.Single(snapshot));
            recalled.Reconnect(false);
            snapshottable.PrepareForFire(System.Threading.Thread.CurrentThread.ManagedThreadId + 1);
            recalled.InjectIncoming();
            snapshottable.Fire();

            Assert.Equal(5, level.Shown);
            Assert.True(recalled.SameIdentity(new SnapshotStorageGenericStorage.SnapshotGenericStorageMemento { Name = "SnapLevel",
                Regularity = SnapshotStorageGenericStorage.SnapshotGenericStorageMemento.WildcardRegularity,
                Regular = SnapshotStorageGenericStorage.SnapshotGenericStorageMemento.WildcardRegular }, false));
        }

        [Fact]
        public void ShowfileValuesAreSavedSerializedClearedAndLoadedBack()
        {
            var client = new TestProjectClient();
            new GenericStorageProjectItemDictionary(client);
            var stored = new Level("ShowLevel", f => new ShowfileStorageGenericStorage(f, GenericStorageProjectItemType.Misc));
            var item = (IProjectItem)Assert.Single(client.Items);
            item.ClearUnsavedDataFlag();

            stored.SetValue(new RealValueEventArgs(7.5));
            Assert.True(item.UnsavedData());
            item.Save(out ProjectItemMemento saved);

            // The memento goes to disk as the project client writes it: data contract, with the
            // types the item registered.
            var serializer = new DataContractSerializer(typeof(ProjectMemento), client.KnownTypes);
            var stream = new MemoryStream();
            serializer.WriteObject(stream, saved.Memento);
            stream.Position = 0;
            var read = (ProjectMemento)serializer.ReadObject(stream);

            item.Clear();
            Assert.Equal(0, stored.Shown);
            item.Load(new ProjectItemMemento(read, saved.Name, saved.Filename, saved.MementoMajorVersion, saved.MementoMinorVersion, false));

            Assert.Equal(7.5, stored.Shown);
            Assert.False(item.UnsavedData());
            Assert.True(item.CheckValidDataVersion(saved.MementoMajorVersion));
            Assert.False(item.CheckValidDataVersion(saved.MementoMajorVersion + 1));
        }
    }
}
