using System.Linq;
using DanteApi;
using DraneNo.IODevice.Routing;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using Xunit;

namespace PRIRORA.DraneNo.IODevice.Routing.Tests
{
    public class SdpRtpQueryFilterTests
    {
        private static byte nextId = 0x70;

        /// <summary>
        /// A Prirora stage box found on the Dante network by the composed server, with its driver,
        /// host and routing device; each has a default name of its own, as Dante devices do.
        /// </summary>
        private static StageBoxDriver Browse(string name, bool rtp)
        {
            System.GC.KeepAlive(Dante.Container.Value);
            var manufacturer = new byte[8];
            System.Text.Encoding.ASCII.GetBytes("PRIRORA").CopyTo(manufacturer, 0);
            DanteNetwork.Add(new SimDevice { Name = name, DefaultName = name.ToUpperInvariant(), DeviceId = new byte[] { 0, 0, 0, 0, 0, 0, 0, nextId++ }, ManufacturerId = manufacturer,
                ModelId = StageBoxClassification.Model.Bytes, RtpSupported = rtp, RtpEnabled = rtp });
            StageBoxDriver driver = null;
            Assert.True(Dante.Until(() => (driver = DanteDevicesHost.Instance.HostedDevices.OfType<StageBoxDriver>()
                .FirstOrDefault(d => d.Name == name && d.IsIntegrated)) != null));
            Assert.True(Dante.Until(() => driver.DanteRoutingDeviceHost.RoutingDevice != null));
            return driver;
        }

        // A query for what an SDP stream may feed leaves out the Dante devices that cannot take
        // RTP, and keeps those that can; a query for what may feed such a device leaves out the
        // SDP stream; queries of any other IO style are never filtered.
        [Fact]
        public void SdpQueriesLeaveOutDanteDevicesWithoutRtp()
        {
            Host withoutRtp = Browse("sb-without-rtp", false).NetHost;
            Host withRtp = Browse("sb-with-rtp", true).NetHost;
            var sdp = new Host("sdp-stream", new DeviceID("sdp-stream"), SdpDevice.Classification);
            NetManager.Instance.Domains.Register(sdp);
            var filter = new SdpRtpQueryFilter();

            Assert.True(filter.ShouldFilterDomain(new QueryFilters(new QuerySubjects(IoStyle.Source, sdp)), withoutRtp));
            Assert.False(filter.ShouldFilterDomain(new QueryFilters(new QuerySubjects(IoStyle.Source, sdp)), withRtp));
            Assert.True(filter.ShouldFilterDomain(new QueryFilters(new QuerySubjects(IoStyle.Destination, withoutRtp)), sdp));
            Assert.False(filter.ShouldFilterDomain(new QueryFilters(new QuerySubjects(IoStyle.Destination, withRtp)), sdp));
            Assert.False(filter.ShouldFilterDomain(new QueryFilters(new QuerySubjects(IoStyle.Input, sdp)), withoutRtp));
        }
    }
}
