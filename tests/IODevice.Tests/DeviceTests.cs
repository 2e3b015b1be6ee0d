using System.Linq;
using PRIRORA.IODevice.Parameter;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Parameters;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace PRIRORA.IODevice.Tests
{
    public class DeviceTests
    {
        private static Parameter<bool> NetParameter(Domain domain, string name) =>
            (Parameter<bool>)domain.Parameters.Single(parameter => parameter.Name == name);

        // Integrating a device publishes its host with the device's parameters; a set through the
        // network parameter reaches the device, and a value the device reports comes back.
        [Fact]
        public void ParametersArePublishedOnTheDevicesHostAndSetThroughIt()
        {
            var net = new NetManager();
            var device = new TestDevice(new TestDevicesHost(), SignalFlows.Rx | SignalFlows.Tx);

            Assert.True(device.IntegrateIntoEnvironment(new TestEnvironment(net)));

            Host host = device.NetHost;
            Assert.Same(host, net.Domains.GetDomain(host.Address));
            Assert.Equal(host.HostID, net.Hosts.GetHostId(new DeviceID("serial-1")));
            var phantom = NetParameter(host, "Phantom");
            Assert.Equal(Families.Device, phantom.Family);

            Assert.True(phantom.RequestSet(true));
            Assert.Equal(1, device.Bits[0]);
            Assert.True(device.Phantom.FormattedValue);

            Assert.True(device.Phantom.ProcessNativeValue((ushort)0));
            Assert.False(phantom.Value);
        }

        // A parameter made read-only refuses a set from the network and leaves the device alone.
        [Fact]
        public void AReadOnlyParameterRefusesASet()
        {
            var device = new TestDevice(new TestDevicesHost(), SignalFlows.Rx | SignalFlows.Tx);
            device.IntegrateIntoEnvironment(new TestEnvironment(new NetManager()));
            var pad = NetParameter(device.NetHost, "Pad");

            Assert.True(device.Pad.UpdateReadOnly("setup", true));
            Assert.False(pad.RequestSet(true));
            Assert.Equal(0, device.Bits[1]);
            Assert.False(pad.Value);
        }

        // Only the inputs and outputs whose signals flow are published; a flow that stops
        // withdraws its slot.
        [Fact]
        public void IoIsPublishedForTheSignalFlowsOnly()
        {
            var net = new NetManager();
            var device = new TestDevice(new TestDevicesHost(), SignalFlows.Rx);
            device.IntegrateIntoEnvironment(new TestEnvironment(net));

            var io = device.DeviceIOCollections.Single();
            Assert.Same(io.SubHost, net.Domains.GetDomain(io.SubHost.Address));
            Assert.All(io.Inputs.SelectMany(input => input.NetDomains), domain => Assert.Same(domain, net.Domains.GetDomain(domain.Address)));
            Assert.Null(net.Domains.GetDomain(io.OutputSlot.Address));
            Assert.All(io.Outputs, output => Assert.Null(net.Domains.GetDomain(output.NetIO.Address)));

            device.SetSignalFlows(SignalFlows.Tx);
            Assert.Null(net.Domains.GetDomain(io.InputSlot.Address));
            Assert.Null(net.Domains.GetDomain(io.GetInput(0).NetIO.Address));
        }

        // The local host gets full control of a device it transmits to; a device that is not
        // published is refused.
        [Fact]
        public void PermissionsAreRegisteredForAPublishedDeviceOnly()
        {
            var net = new NetManager();
            var console = new Host("Console", new DeviceID("0"), new Classification("Console", false));
            net.Domains.Register(console);
            net.LocalId = console.HostID;
            var environment = new TestEnvironment(net);
            var device = new TestDevice(new TestDevicesHost(), SignalFlows.Tx);

            Assert.False(new DevicePermissionsConfiguration(device).RegisterPermissions(environment));

            device.IntegrateIntoEnvironment(environment);
            Assert.True(new DevicePermissionsConfiguration(device).RegisterPermissions(environment));
            var full = new Permission(console.Address, device.NetHost.Address, OwnerLevel.Full, Priority.High, ControlLevel.Full);
            Assert.Equal(Result.AlreadyRegistered, net.Permissions.Register(full));
        }
    }
}
