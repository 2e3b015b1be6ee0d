using System.ComponentModel.Composition.Hosting;
using PRIRORA.ConsoleRouting.Lockdown;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.ConsoleRouting.Tests
{
    public class RoutingLockdownTests
    {
        /// <summary>Whether the project is being loaded or cleared (the program's project handling tells it).</summary>
        private sealed class ProjectState : IRoutingLockdownProjectStateMonitor
        {
            public bool IsLoadOrClearInProgress { get; set; }
        }

        private sealed class Token : RoutingLockdownToken
        {
            public Token(bool suspendOnProjectLoadAndClear) : base(suspendOnProjectLoadAndClear) { }
            public override string DisplayName => "Test";
        }

        private sealed class Client : IRoutingClient
        {
            public HostID ClientId => NetManager.Instance.LocalId;
            public void HandleRouteMade(Route route) { }
            public void HandleRouteInitialised(Route route) { }
            public void HandleRouteUnmade(Route route) { }
            public void HandleRouteAdjusted(Route route) { }
            public void HandleMakeRouteFailed(Route failedRoute, Result failureResult) { }
        }

        // The router, composed with the console's lock-down enforcers: a route to or from a
        // domain under lock-down (the domain itself or one it lies in) is neither made nor
        // unmade; a lock-down that is suspended during a project load or clear does not hold
        // while one is in progress.
        [Fact]
        public void RoutesToAndFromLockedDownDomainsAreNeitherMadeNorUnmade()
        {
            var net = NetManager.Instance;
            var host = new Host("Desk", new DeviceID("consolerouting-desk"), new Classification("Console"));
            net.Domains.Register(host);
            net.LocalId = host.HostID;
            var slot = new Slot(new SubHost(host, 1, "IO"), 1, "Meters", Arrangement.Full);
            net.Domains.Register(slot.Parent, slot);
            var sourceIo = new Io(slot, 1, IoStyle.Source, "Out", Signals.Metering, 1);
            var destinationIo = new Io(slot, 2, IoStyle.Destination, "In", Signals.Metering, 1);
            var source = new Component(sourceIo, 1, "1", Signals.Metering, 1);
            var destination = new Component(destinationIo, 1, "1", Signals.Metering, 1);
            net.Domains.Register(sourceIo, destinationIo, source, destination);

            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(RoutingLockdownEnforcer).Assembly)));
            var router = container.GetExportedValue<Router>();
            router.RouteStreamer.RegisterStreamingNode(container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(host));
            RoutingClientRegistry.Register(host.HostID, new Client());
            var server = router.RoutingServer;
            var projectState = new ProjectState();
            var lockdown = LockdownRegistry.Instance;
            lockdown.RegisterProjectStateMonitor(projectState);
            var specifier = new AddressedRoutesSpecifier(source.Address, destination.Address);

            var suspendable = new Token(suspendOnProjectLoadAndClear: true);
            Assert.True(lockdown.RegisterTokenAgainstAddress(suspendable, slot.Address));
            Assert.Equal(new[] { Result.Inhibited }, server.MakeRoutes(specifier));
            Assert.Null(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));

            projectState.IsLoadOrClearInProgress = true;
            Assert.Equal(new[] { Result.Ok }, server.MakeRoutes(specifier));
            projectState.IsLoadOrClearInProgress = false;

            var token = new Token(suspendOnProjectLoadAndClear: false);
            Assert.True(lockdown.RegisterTokenAgainstAddress(token, destination.Address));
            Assert.True(lockdown.DeregisterTokenFromAddress(suspendable, slot.Address));
            Assert.Equal(new[] { Result.Inhibited }, server.UnmakeRoutes(source.Address, destination.Address, "test"));
            Assert.NotNull(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));

            Assert.True(lockdown.DeregisterTokenFromAddress(token, destination.Address));
            Assert.Equal(new[] { Result.Ok }, server.UnmakeRoutes(source.Address, destination.Address, "test"));
            Assert.Null(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));
        }
    }
}
