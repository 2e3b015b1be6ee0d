using System;
using System.Collections.Generic;
using DanteFacade;
using PRIRORA.DraneNo.IODevice;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;

namespace DraneNo.IODevice.Service.Tests
{
    /// <summary>A Prirora stage box model, as its driver part would declare it.</summary>
    internal sealed class StageBoxClassification : PriroraDeviceClassification
    {
        public static readonly StageBoxClassification Instance = new StageBoxClassification();

        private StageBoxClassification() : base("Test stage box") { }

        public override IEnumerable<Id64> ModelIds { get { yield return new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x16, 0x12 }); } }
    }

    [DeviceClassification("Test stage box", false)]
    [DeviceSpecification(4, 2, 0, 0, 0, 0)]
    public sealed class StageBoxDriver : PriroraDanteDeviceDriver
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("StageBoxDriver");

        public StageBoxDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost) { }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;
    }

    internal sealed class StageBoxDriverFactory : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification => StageBoxClassification.Instance;
        public override Type DeviceType => typeof(StageBoxDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new StageBoxDriver(host, indexOnHost);
    }
}
