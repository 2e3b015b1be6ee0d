using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.IODevice.GenericControl;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.GenericControl;
using PRIRORA.IONet.GenericControl.Construction;
using PRIRORA.IONet.Parameters;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IODevice.GenericControl.Tests
{
    /// <summary>The one assigner a process may hold, shared by every test.</summary>
    internal sealed class TestAssigner : LocalAssigner
    {
        private TestAssigner() : base(64, 64) { }

        public static readonly TestAssigner Instance = new TestAssigner();

        /// <summary>A control assigned to the function with the given id.</summary>
        public static Control Assign(string name, AssignerRegularity regularity, int regular, int index = 0)
        {
            var control = new Control(name + regular);
            Instance.AssignById(control, new FunctionId(name, regularity, regular, index), AssignerFunctionLocation.Local);
            return control;
        }
    }

    /// <summary>A control that records what its function shows and tells it.</summary>
    internal sealed class Control : EventAssignerControl, IUserMessageDisplay
    {
        public readonly List<ValueEventArgs> Displays = new List<ValueEventArgs>();
        public readonly List<PrepareEventArgs> Prepares = new List<PrepareEventArgs>();
        public readonly List<string> Messages = new List<string>();

        public Control(string name) : base(name, AssignerRegularity.Global, 0, 0)
        {
            DisplayChanged += (s, e) => Displays.Add(e);
            PrepareChanged += (s, e) => Prepares.Add(e);
            SetDefaultMessageDisplay(this);
        }

        public ValueEventArgs Shown => Displays[Displays.Count - 1];

        public void DisplayUserMessage(MsgEventArgs m) => Messages.Add(m.Message);
    }

    /// <summary>The devices host of a console program; it names its devices.</summary>
    internal sealed class TestDevicesHost : DevicesHost
    {
        public TestDevicesHost() { AcceptsAttachments = true; }
        public override int Id => 1;
        public override string BuildDeviceName(DeviceDriverBase deviceDriver) => "Stage box";
    }

    /// <summary>The environment a console program gives its drivers, its I/O network among its services.</summary>
    internal sealed class TestEnvironment : IEnvironment
    {
        public static readonly TestEnvironment Instance = new TestEnvironment();
        private TestEnvironment() { Services.Register(new NetManager()); }
        public Container Services { get; } = new Container();
    }

    /// <summary>
    /// A stage box at a host index, whose one parameter, "ClearAttention", is a bit of a word
    /// held in the device; every word written to the device is recorded.
    /// </summary>
    internal sealed class TestDevice : DeviceDriverBase, IParameterBitField
    {
        private static readonly SeverityTraceSource trace = new SeverityTraceSource("IODevice.GenericControl.Tests");
        private readonly ushort index;
        private readonly string serial;
        public readonly ushort[] Bits = new ushort[1];
        public readonly List<ushort> Written = new List<ushort>();
        public readonly OneBitDeviceParameter ClearAttention;

        public TestDevice(IHostsDevices host, ushort index, string serial) : base(host)
        {
            this.index = index;
            this.serial = serial;
            ClearAttention = new OneBitDeviceParameter(this, 0, "ClearAttention", false);
        }

        /// <summary>Attaches the device to <paramref name="host"/> and publishes it on the network.</summary>
        public static TestDevice Attach(DevicesHost host, ushort index, string serial)
        {
            var device = new TestDevice(host, index, serial);
            if (!host.AttachDevice(device) || !device.IntegrateIntoEnvironment(TestEnvironment.Instance))
                throw new InvalidOperationException("device not attached");
            return device;
        }

        public PRIRORA.IONet.Parameters.Parameter NetClearAttention => ClearAttention.NetParameter;

        public override ushort IndexOnHost => index;

        protected override void AttachDeviceParameters(Host netHost) => AttachParameter(ClearAttention);

        public override SeverityTraceSource Trace => trace;
        public override SeverityTraceSource InfoTrace => trace;
        public override DeviceSettings Settings => new DeviceSettings();
        public override CommunicationsProtocol CommunicationsProtocol => null;
        public override string DeviceId => serial;

        public bool CanBeWrittenTo => true;
        public Families Family => Families.Device;
        public string ParameterNamePrefix => null;
        public string ParameterNameSuffix => null;
        public DeviceParameter[] DeviceParameters => Parameters;

        public bool SetParameterValue(ushort parameterIndex, ushort value)
        {
            Bits[parameterIndex] = value;
            Written.Add(value);
            return true;
        }

        public bool GetParameterValue(ushort parameterIndex, out ushort parameterValue)
        {
            parameterValue = Bits[parameterIndex];
            return true;
        }
    }

    /// <summary>
    /// As a driver's composer registers them: the controller of a device's "ClearAttention"
    /// parameter is the clear attention LEDs controller.
    /// </summary>
    internal sealed class ClearAttentionFactory : ParameterControllerFactory
    {
        protected override Type ControlledParameterType => typeof(BoolParameter);

        protected override ParameterController Build(Args args) => new ClearAttentionLedsParameterController(args.FunctionId);
    }

    /// <summary>
    /// The program's device functions as its start-up makes them: the driver composed, one
    /// monitor over one devices host (a process has one of each).
    /// </summary>
    internal static class Program
    {
        public const AssignerRegularity Devices = AssignerRegularity.Midi;
        public static readonly TestDevicesHost Host = new TestDevicesHost();
        public static readonly DevicesMonitor Monitor;

        static Program()
        {
            GC.KeepAlive(TestAssigner.Instance);
            DriverComposer.ComposeDriver();
            Profiler.Instance.RegisterParameterControllerFactories(new ClearAttentionFactory());
            Monitor = new DevicesMonitor(Host, Devices);
        }
    }
}
