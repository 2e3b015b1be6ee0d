using System;
using System.Collections.Generic;
using PRIRORA.DraneNo.IODevice;
using DanteFacade;
using PRIRORA.DraneNo.IODevice.Construction;
using PRIRORA.DraneNo.IODevice.Control;
using PRIRORA.IODevice;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace RenveliaDanteDevice.Tests
{
    /// <summary>A Renvelia microphone model, as its driver part would declare it.</summary>
    internal sealed class MicClassification : DanteDeviceClassification
    {
        public static readonly Id64 Model = new Id64(new byte[] { 0, 0, 0, 0, 0, 0, 0x0a, 0x04 });

        public static readonly MicClassification Instance = new MicClassification();

        private MicClassification() : base("Test microphone") { }

        public override string ManufacturerId => "RENVELIA";

        public override IEnumerable<Id64> ModelIds { get { yield return Model; } }
    }

    /// <summary>
    /// A microphone driver on 153's base, as a model's driver part builds it; its control address is the
    /// setting that points it at the microphone (here 127.0.0.1, where the test listens).
    /// </summary>
    [DeviceClassification("Test microphone", false)]
    [DeviceSpecification(2, 0, 0, 0, 0, 0)]
    public sealed class MicDriver : PRIRORA.RenveliaDanteDevice.DeviceDriver
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("MicDriver");

        /// <summary>The port the next microphone's control connection goes to.</summary>
        public static int ControlPort;

        public MicDriver(IHostsDevices host, ushort indexOnHost) : base(host, indexOnHost)
        {
            ConnectionPort = ControlPort;
        }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;

        protected override string ConnectionAddress { get; set; } = "127.0.0.1";

        protected override StringDeviceParameter GetConnectionAddressParameter() => null;

        protected override BoolDeviceParameter GetConnectionStatusParameter() => null;

        /// <summary>
        /// Online as its host makes it once the microphone is seen (this build's Dante devices host never reports
        /// itself online, so no Dante driver comes online by itself).
        /// </summary>
        public void ComeOnline() => IsOnline = true;
    }

    internal sealed class MicDriverFactory : DeviceDriverFactory
    {
        public override DanteDeviceClassification DeviceClassification => MicClassification.Instance;
        public override Type DeviceType => typeof(MicDriver);
        protected override DeviceDriverBase CreateDevice(IHostsDevices host, ushort indexOnHost) => new MicDriver(host, indexOnHost);
    }
}
