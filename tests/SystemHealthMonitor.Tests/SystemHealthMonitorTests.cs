using System.IO;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.SystemHealthMonitor;
using PRIRORA.UtilsLib;
using ProtoBuf;
using Xunit;

namespace SystemHealthMonitor.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();
    }

    /// <summary>Stands where the function that a source watches stands.</summary>
    internal sealed class WatchedFunction : AssignerFunction
    {
        public WatchedFunction(string name, AssignerRegularity regularity) : base(name, regularity, 0, 0, DisplayAs.Quality) { }

        protected override void Input(ValueEventArgs e) { }
    }

    public class SystemHealthMonitorTests
    {
        static SystemHealthMonitorTests() => System.GC.KeepAlive(TestAssigner.Instance);

        [Fact]
        public void A_cached_value_is_served_without_asking_the_source_again_and_a_null_is_not_cached()
        {
            int asked = 0;
            Singleton<DataCache>.Instance.RegisterLocalDataSource(SysHealthInfoType.MainFppCpuTemperature, () => { asked++; return new SysHealthFloatData(41.5f); });
            Singleton<DataCache>.Instance.RegisterLocalDataSource(SysHealthInfoType.NetworkIOStatus, () => { asked++; return null; });

            var first = Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.MainFppCpuTemperature);
            Assert.Same(first, Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.MainFppCpuTemperature));
            Assert.Null(Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.NetworkIOStatus));
            Assert.Null(Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.NetworkIOStatus));
            Assert.Equal(41.5f, ((SysHealthFloatData)first).FloatValue);
            Assert.Equal(3, asked);
            Assert.Null(Singleton<DataCache>.Instance.GetCachedData(SysHealthInfoType.Remote2StorageUsage));
        }

        [Fact]
        public void A_lit_green_psu_lamp_is_good_another_lit_colour_bad_and_an_unlit_one_unknown_and_the_adapter_keeps_its_last_text()
        {
            var lamp = new WatchedFunction("PsuA", AssignerRegularity.Global);
            var psu = new PsuDataSource("PsuA", AssignerRegularity.Global, 0, 0, AssignerFunctionLocation.Local);
            var adapterId = new WatchedFunction("AdapterId", AssignerRegularity.None);
            var adapter = new NetworkAdapterDataSource("AdapterId", AssignerRegularity.Global, 1, 2, AssignerFunctionLocation.Local);

            lamp.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, LedColourType.Green));
            Assert.Equal(SysHealthStatus.Good, psu.SysHealthStatusData.Status);
            lamp.SendToDisplays(LedValueEventArgs.Create(LedStatus.On, LedColourType.Red));
            Assert.Equal(SysHealthStatus.Bad, psu.SysHealthStatusData.Status);
            lamp.SendToDisplays(LedValueEventArgs.Create(LedStatus.Off, LedColourType.Orange));
            Assert.Equal(SysHealthStatus.Unknown, psu.SysHealthStatusData.Status);

            adapterId.SendToDisplays(new TextValueEventArgs("nic-7"));
            adapterId.SendToDisplays(LedValueEventArgs.On);
            Assert.Equal("nic-7", adapter.UniqueAdapterId);
        }

        [Fact]
        public void Health_data_travels_as_its_base_type_and_comes_back_as_the_same_kind()
        {
            var devices = new SysHealthNetworkIoDevicesData(new[] { new SysHealthNetworkIoDevice(3, "Stagebox", SysHealthStatus.Good, SysHealthStatus.Bad, SysHealthStatus.Good, SysHealthStatus.Unknown) });
            var stream = new MemoryStream();
            Serializer.Serialize<SysHealthDataType>(stream, devices);
            stream.Position = 0;

            var back = Assert.IsType<SysHealthNetworkIoDevicesData>(Serializer.Deserialize<SysHealthDataType>(stream));
            var device = back.ReadonlyNetworkIoDevicesArray.Single();
            Assert.Equal(("Stagebox", 3, SysHealthStatus.Bad), (device.DeviceName, device.Index, device.PsuStatusB));
        }
    }
}
