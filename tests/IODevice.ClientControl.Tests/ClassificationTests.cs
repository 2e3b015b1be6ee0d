using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace PRIRORA.IODevice.ClientControl.Tests
{
    /// <summary>The one assigner a process may hold.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }
        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>Stands in for the device control's functions: a value it shows on its controls.</summary>
    internal sealed class ShownFunction : AssignerFunction
    {
        public ShownFunction(FunctionId id) : base(id, DisplayAs.Switch) { }
        protected override void Input(ValueEventArgs e) { }
    }

    internal sealed class StageBoxMonitor : IndexedDeviceClassificationsMonitor
    {
        public StageBoxMonitor() : base(AssignerRegularity.Global, AssignerFunctionLocation.Local) { }
    }

    [DeviceClassification("Stage box")]
    internal sealed class StageBoxHandler : ClassificationsHandler
    {
        public readonly List<int> Indices = new List<int>();
        public override bool HandleClassificationAtIndex(Classification classification, int index) { Indices.Add(index); return true; }
        public override void ClearDeviceAtIndex(int index) => Indices.Remove(index);
    }

    public class ClassificationTests
    {
        // The device control publishes the allocated device indices and each index's
        // classification; the handler of that classification is given the device, and loses it
        // when the index is cleared.
        [Fact]
        public void TheDeviceAtAnAllocatedIndexReachesItsClassificationsHandler()
        {
            Assert.NotNull(TestAssigner.Instance);
            var allocations = new ShownFunction(new FunctionId(AssignerRegularity.Global.ToString(), AssignerRegularity.IntegerList));
            var classification = new ShownFunction(new FunctionId("DeviceClassification", AssignerRegularity.Global, 3));
            var handler = new StageBoxHandler();
            new StageBoxMonitor();

            allocations.SendToDisplays(new IntListValueEventArgs(new List<int> { 2 }));
            classification.SendToDisplays(new ClassificationsValueEventArgs(new[] { new Classification("Stage box") }));
            Assert.Equal(new[] { 2 }, handler.Indices);

            classification.SendToDisplays(new ClassificationsValueEventArgs(new Classification[0]));
            Assert.Empty(handler.Indices);
        }
    }
}
