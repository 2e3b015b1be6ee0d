using System.Collections.Generic;
using PRIRORA.ConnectivityDiscoveryLib;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using Xunit;

namespace ConnectivityDiscovery.Tests
{
    public class ClientSlotsTests
    {
        [Fact]
        public void AcceptedClientGetsItsSlotAndLosesItWhenItGoes()
        {
            var slots = new RemoteClientSlots(4);
            var added = new List<RemoteClientSlots.Info>();
            var removed = new List<RemoteClientSlots.Info>();
            slots.ClientSlotAssignmentAdded += (sender, e) => added.Add(e.Data);
            slots.ClientSlotAssignmentRemoved += (sender, e) => removed.Add(e.Data);
            AuthenticationDatabase database = AuthenticationDatabase.Instance;
            database.Subscribe("192.0.2.21", NetworkComponentType.RemoteOperatorInterface, 0);
            database.AllowConnection("192.0.2.21", NetworkComponentType.RemoteOperatorInterface, 2);

            slots.UpdateClientSlotData(database.GetAuthenticatingClients());
            Assert.Equal(new[] { new RemoteClientSlots.Info("192.0.2.21", 2) }, added);
            Assert.Equal(2, slots.GetSlotForClientIpAddress("192.0.2.21"));

            database.Unsubscribe("192.0.2.21", NetworkComponentType.RemoteOperatorInterface);
            slots.UpdateClientSlotData(database.GetAuthenticatingClients());
            Assert.Equal(new[] { new RemoteClientSlots.Info("192.0.2.21", 2) }, removed);
            Assert.Null(slots.GetSlotForClientIpAddress("192.0.2.21"));
            Assert.Null(slots.GetIpAddressforSlot(2));
        }
    }
}
