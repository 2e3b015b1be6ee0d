using System.ComponentModel.Composition.Hosting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Permissions;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.CmdInterp;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.RoutingEngine.Tests
{
    /// <summary>
    /// One router for the process (the router is a singleton), composed by MEF from the engine's
    /// own parts, over a console host with metering IOs and a streaming node.
    /// </summary>
    public sealed class RouterFixture
    {
        public RouterFixture()
        {
            var net = NetManager.Instance;
            Host = new Host("Desk", new DeviceID("desk-1"), new Classification("Console"));
            net.Domains.Register(Host);
            net.LocalId = Host.HostID;
            var slot = new Slot(new SubHost(Host, 1, "IO"), 1, "Meters", Arrangement.Full);
            net.Domains.Register(slot.Parent, slot);

            Container = new CompositionContainer(new AssemblyCatalog(typeof(Router).Assembly));
            var container = Container;
            Router = container.GetExportedValue<Router>();
            var node = container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(Host);
            Router.RouteStreamer.RegisterStreamingNode(node);
            RoutingClientRegistry.Register(Host.HostID, Client);
            Slot = slot;
        }

        public CompositionContainer Container { get; }
        public Host Host { get; }
        public Slot Slot { get; }
        public Router Router { get; }
        public RecordingClient Client { get; } = new RecordingClient();

        private ushort nextIo = 1;

        /// <summary>A new IO with one component, carrying <paramref name="signals"/>.</summary>
        public Component AddIo(IoStyle style, Signals signals, uint summingCount = 1)
        {
            var io = new Io(Slot, nextIo++, style, style + " " + nextIo, signals, summingCount);
            var component = new Component(io, 1, "1", signals, summingCount);
            NetManager.Instance.Domains.Register(io, component);
            return component;
        }
    }

    public sealed class RecordingClient : IRoutingClient
    {
        public HostID ClientId => NetManager.Instance.LocalId;
        public int Made, Unmade, Initialised;
        public void HandleRouteMade(Route route) => Made++;
        public void HandleRouteInitialised(Route route) => Initialised++;
        public void HandleRouteUnmade(Route route) => Unmade++;
        public Route Adjusted;
        public void HandleRouteAdjusted(Route route) => Adjusted = route;
        public void HandleMakeRouteFailed(Route failedRoute, Result failureResult) { }
    }

    [CollectionDefinition("Router")]
    public sealed class RouterCollection : ICollectionFixture<RouterFixture> { }

    [Collection("Router")]
    public class RoutingTests
    {
        private readonly RouterFixture fixture;

        public RoutingTests(RouterFixture fixture)
        {
            this.fixture = fixture;
        }

        // A source is routed to a destination on the console: the route is recorded, its
        // internal stream started and the client told; unmaking it takes it away again.
        [Fact]
        public void MakesAndUnmakesARoute()
        {
            var source = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Metering);
            var server = fixture.Router.RoutingServer;

            var results = server.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address));

            Assert.Equal(new[] { Result.Ok }, results);
            var route = RouteDatabase.Instance.GetRoute(source.Address, destination.Address);
            Assert.NotNull(route);
            Assert.Equal(Route.Activity.Active, route.ActivityStatus);
            Assert.Equal(Signals.Metering, route.RoutedSignal);

            Assert.Equal(new[] { Result.Ok }, server.UnmakeRoutes(source.Address, destination.Address, "test"));
            Assert.Null(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));
        }

        // A permission over a routed destination is adjusted: the route is remade under it, and
        // the client is told of the remade route that is now recorded.
        [Fact]
        public void TellsTheClientOfTheRouteRemadeUnderAnAdjustedPermission()
        {
            var source = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Metering);
            Assert.Equal(new[] { Result.Ok }, fixture.Router.RoutingServer.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address)));
            var permission = new Permission(fixture.Host.Address, destination.Address, OwnerLevel.Owned, Priority.Normal, ControlLevel.Default);
            Assert.Equal(PRIRORA.IONet.Permissions.Result.Ok, NetManager.Instance.Permissions.Register(permission));

            NetManager.Instance.Permissions.Adjust(permission);

            var remade = RouteDatabase.Instance.GetRoute(source.Address, destination.Address);
            Assert.Equal(permission, remade.Destination.Permission);
            Assert.Same(remade, fixture.Client.Adjusted);
        }

        // A source and a destination that carry no signal in common are not routed.
        [Fact]
        public void RefusesARouteBetweenIncompatibleSignals()
        {
            var source = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Serial);

            var results = fixture.Router.RoutingServer.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address));

            Assert.Equal(new[] { Result.IncompatibleSignals }, results);
            Assert.Null(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));
        }

        // A destination that sums one source and is routed already: the owner's new route is
        // refused unless the request may replace, and then it takes the old route's place.
        [Fact]
        public void ReplacesTheRouteOfAFullDestinationOnlyWhenAskedTo()
        {
            var first = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var second = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Metering);
            var owner = new Permission(fixture.Host.Address, destination.Parent.Address, OwnerLevel.Owned, Priority.Normal, ControlLevel.Default);
            Assert.Equal(PRIRORA.IONet.Permissions.Result.Ok, NetManager.Instance.Permissions.Register(owner));
            var server = fixture.Router.RoutingServer;
            Assert.Equal(new[] { Result.Ok }, server.MakeRoutes(new AddressedRoutesSpecifier(first.Address, destination.Address)));

            var refused = server.MakeRoutes(new AddressedRoutesSpecifier(second.Address, destination.Address));
            var replacing = server.MakeRoutes(new AddressedRoutesSpecifier(second.Address, destination.Address)
            {
                Behaviour = new RoutingBehaviour(FailurePolicy.Abort, ReplaceMode.All),
            });

            Assert.Equal(new[] { Result.DstAlreadyTaken }, refused);
            Assert.Equal(new[] { Result.Ok }, replacing);
            Assert.Null(RouteDatabase.Instance.GetRoute(first.Address, destination.Address));
            Assert.NotNull(RouteDatabase.Instance.GetRoute(second.Address, destination.Address));
        }

        // An owner of high priority asks for one more source to a full destination: the route is
        // refused with a result, and the request goes on.
        [Fact]
        public void RefusesAHighPriorityOwnersRouteToAFullDestination()
        {
            var first = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var second = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Metering);
            var owner = new Permission(fixture.Host.Address, destination.Parent.Address, OwnerLevel.Owned, Priority.High, ControlLevel.Default);
            Assert.Equal(PRIRORA.IONet.Permissions.Result.Ok, NetManager.Instance.Permissions.Register(owner));
            var server = fixture.Router.RoutingServer;
            Assert.Equal(new[] { Result.Ok }, server.MakeRoutes(new AddressedRoutesSpecifier(first.Address, destination.Address)));

            Assert.Equal(new[] { Result.InvalidRoute }, server.MakeRoutes(new AddressedRoutesSpecifier(second.Address, destination.Address)));
            Assert.Null(RouteDatabase.Instance.GetRoute(second.Address, destination.Address));
        }

        // Another client holds full control of the destination: this client may not route to it.
        [Fact]
        public void RefusesARouteToADestinationAnotherClientControls()
        {
            var source = fixture.AddIo(IoStyle.Source, Signals.Metering);
            var destination = fixture.AddIo(IoStyle.Destination, Signals.Metering);
            var other = new Host("Remote", new DeviceID("remote-" + destination.Parent.Number), new Classification("Console"));
            NetManager.Instance.Domains.Register(other);
            Assert.Equal(PRIRORA.IONet.Permissions.Result.Ok, NetManager.Instance.Permissions.Register(
                new Permission(other.Address, destination.Address, OwnerLevel.Owned, Priority.Normal, ControlLevel.FullControl)));

            var results = fixture.Router.RoutingServer.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address));

            Assert.Equal(new[] { Result.InvalidRoute }, results);
            Assert.Null(RouteDatabase.Instance.GetRoute(source.Address, destination.Address));
        }

        // The program's bootstrap composes the router's commands into the interpreter.
        [Fact]
        public void RegistersTheRouterCommands()
        {
            Assert.NotEmpty(fixture.Container.GetExportedValues<IServerBootstrapComponent>());

            var route = Interp.Instance.FindOrAddLevel("ROUTER").FindOrAddLevel("Route");
            Assert.NotNull(route.FindCmd("MAKE"));
            Assert.NotNull(route.FindCmd("UNMAKE"));
        }
    }
}
