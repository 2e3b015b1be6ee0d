using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes.IODevice;
using Xunit;

namespace PRIRORA.IONet.Tests
{
    public class PermissionsTests
    {
        [Fact]
        public void RegistersAndAdjustsPermissionsBetweenPublishedDomainsOnly()
        {
            var net = new NetManager();
            var console = new Host("Console", new DeviceID("0"), new Classification("Console", false));
            var device = new Host("Stage box", new DeviceID("serial-1"), new Classification("SB"));
            net.Domains.Register(console);
            var full = new Permission(console.Address, device.Address, OwnerLevel.Full, Priority.High, ControlLevel.Full);
            var none = new Permission(console.Address, device.Address, OwnerLevel.None, Priority.None, ControlLevel.None);

            // The device is not published yet.
            Assert.Equal(Result.NodeNotFound, net.Permissions.Register(full));
            Assert.Equal(Result.NodeNotFound, net.Permissions.Adjust(full));

            net.Domains.Register(device);
            full = new Permission(console.Address, device.Address, OwnerLevel.Full, Priority.High, ControlLevel.Full);
            none = new Permission(console.Address, device.Address, OwnerLevel.None, Priority.None, ControlLevel.None);
            Assert.Equal(Result.None, net.Permissions.Adjust(full));
            Assert.Equal(Result.Ok, net.Permissions.Register(full));
            Assert.Equal(Result.AlreadyRegistered, net.Permissions.Register(full));
            Assert.Equal(Result.AlreadyPermitted, net.Permissions.Register(none));
            Assert.Equal(Result.Ok, net.Permissions.Adjust(none));
            Assert.Equal(Result.AlreadyAdjusted, net.Permissions.Register(full));
        }
    }
}
