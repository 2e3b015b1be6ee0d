using System;
using System.Linq;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using Xunit;

namespace PRIRORA.IONet.Tests
{
    public class DomainsTests
    {
        private static Host NewHost(string deviceId) => new Host("Stage box", new DeviceID(deviceId), new Classification("SB"));

        // A device driver publishes its host, then its sub host, slot, I/O and component; the
        // network finds the host again by its device's ID and the slot by its address.
        [Fact]
        public void PublishesADevicesDomainsBelowItsHost()
        {
            var net = new NetManager();
            var host = NewHost("serial-1");
            Assert.Empty(net.Domains.Register(host));
            Assert.NotEqual(HostID.Default, host.HostID);
            Assert.Equal(host.HostID, net.Hosts.GetHostId(new DeviceID("serial-1")));
            Assert.Same(host, net.Domains.GetDomain(new Address(host.HostID)));

            var subHost = new SubHost(host, 1, "I/O");
            var slot = new Slot(subHost, 1, "Input", Arrangement.Full);
            var io = new Io(slot, 1, IoStyle.Output, "1", Signals.Audio, 1);
            var component = new Component(io, 1, "1", Signals.Audio, 1);
            Assert.Empty(net.Domains.Register(subHost, slot, io, component));
            Assert.Same(slot, subHost.Get(subHost.Address.CreateNested(1, IoStyle.System)));
            Assert.Same(component, net.Domains.GetDomain(component.Address));

            // A second host gets its own ID.
            var other = NewHost("serial-2");
            net.Domains.Register(other);
            Assert.NotEqual(host.HostID, other.HostID);
        }

        [Fact]
        public void RefusesADomainWhoseParentIsNotPublished_AndWithdrawsAHostWithItsTree()
        {
            var net = new NetManager();
            var host = NewHost("serial-1");
            var subHost = new SubHost(host, 1, "I/O");
            var slot = new Slot(subHost, 1, "Input", Arrangement.Full);

            // Parents first: a slot before its sub host is refused.
            Assert.Equal(new Domain[] { slot }, net.Domains.Register(host, slot, subHost).ToArray());
            Assert.Empty(net.Domains.Register(slot));

            // Another domain at a taken address is refused.
            var clash = new SubHost(host, 1, "Clash");
            Assert.Equal(new Domain[] { clash }, net.Domains.Register(clash).ToArray());

            Assert.True(net.Domains.Deregister(host.Address));
            Assert.Null(net.Domains.GetDomain(slot.Address));
            Assert.Equal(HostID.Default, net.Hosts.GetHostId(new DeviceID("serial-1")));
            Assert.False(net.Domains.Deregister(host.Address));
        }

        [Fact]
        public void RenamingADomainTellsItsListeners()
        {
            var host = NewHost("serial-1");
            NameChangedEventArgs seen = null;
            host.NameChanged += (sender, e) => seen = e;
            host.Name = "Stage box 2";
            Assert.Equal("Stage box", seen.OldName);
            Assert.Equal("Stage box 2", seen.NewName);
            seen = null;
            host.Name = "Stage box 2";
            Assert.Null(seen);
        }
    }
}
