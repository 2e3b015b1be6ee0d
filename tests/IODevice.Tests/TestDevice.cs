using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.Tests
{
    /// <summary>The devices host of a console program; it names its devices.</summary>
    internal sealed class TestDevicesHost : DevicesHost
    {
        public override int Id => 1;
        public override string BuildDeviceName(DeviceDriverBase deviceDriver) => "Stage box";
    }

    /// <summary>The environment a console program gives its drivers, its I/O network among its services.</summary>
    internal sealed class TestEnvironment : IEnvironment
    {
        public TestEnvironment(NetManager net) { Services.Register(net); }
        public Container Services { get; } = new Container();
    }

    /// <summary>A device whose parameters are bits of a word held in the device, with two inputs and two outputs.</summary>
    internal sealed class TestDevice : DeviceDriverBase, IParameterBitField
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("IODevice.Tests");
        public readonly ushort[] Bits = new ushort[4];
        public readonly OneBitDeviceParameter Phantom;
        public readonly OneBitDeviceParameter Pad;

        public TestDevice(IHostsDevices host, SignalFlows signalFlows) : base(host)
        {
            Phantom = new OneBitDeviceParameter(this, 0, "Phantom", false);
            Pad = new OneBitDeviceParameter(this, 1, "Pad", false);
            SignalFlows = signalFlows;
        }

        public void SetSignalFlows(SignalFlows signalFlows) => SignalFlows = signalFlows;

        protected override void AttachDeviceParameters(Host netHost)
        {
            AttachParameter(Phantom);
            AttachParameter(Pad);
        }

        protected override void BuildAndRegisterIO(Host netHost)
        {
            AttachIO(new DeviceIOCollection(new SubHost(netHost, 1, "I/O"), 2, 2, Signals.Audio));
        }

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;
        public override DeviceSettings Settings => new DeviceSettings();
        public override CommunicationsProtocol CommunicationsProtocol => null;
        public override string DeviceId => "serial-1";

        public bool CanBeWrittenTo => true;
        public Families Family => Families.Device;
        public string ParameterNamePrefix => null;
        public string ParameterNameSuffix => null;
        public DeviceParameter[] DeviceParameters => Parameters;

        public bool SetParameterValue(ushort parameterIndex, ushort value)
        {
            Bits[parameterIndex] = value;
            return true;
        }

        public bool GetParameterValue(ushort parameterIndex, out ushort parameterValue)
        {
            parameterValue = Bits[parameterIndex];
            return true;
        }
    }
}
