using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Threading;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.IONet.Groups;
using PRIRORA.IONet.Querying;
using PRIRORA.NetworkServiceManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RemotingFramework;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.ClientServices.Querying;
using PRIRORA.RoutingEngine.ClientServices.Routing;
using PRIRORA.RoutingEngine.ClientServices.Subjects;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace PRIRORA.RoutingEngine.ClientServices.Tests
{
    /// <summary>
    /// The audio server's routing side as the program joins it: the routing engine (142) composed by MEF over a
    /// console host, and 143's parts composed by MEF (its subject converter and its services' descriptors).
    /// </summary>
    public sealed class EngineFixture
    {
        private ushort nextIo = 1;

        public EngineFixture()
        {
            var net = NetManager.Instance;
            Host = new Host("Desk", new DeviceID("desk-1"), new Classification("Console"));
            net.Domains.Register(Host);
            net.LocalId = Host.HostID;
            Slot = new Slot(new SubHost(Host, 1, "IO"), 1, "Meters", Arrangement.Full);
            net.Domains.Register(Slot.Parent, Slot);

            var engine = new CompositionContainer(new AssemblyCatalog(typeof(Router).Assembly));
            Router = engine.GetExportedValue<Router>();
            Router.RouteStreamer.RegisterStreamingNode(engine.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(Host));
            RoutingClientRegistry.Register(Host.HostID, new Client());

            var services = new CompositionContainer(new AssemblyCatalog(typeof(AddressRouter).Assembly));
            services.GetExportedValues<IServerBootstrapComponent>();
            Descriptors = services.GetExportedValues<IDescribesService>().ToArray();
        }

        public Host Host { get; }
        public Slot Slot { get; }
        public Router Router { get; }
        public IDescribesService[] Descriptors { get; }

        /// <summary>A new IO with one component, carrying <paramref name="signals"/>.</summary>
        public Component AddIo(IoStyle style, Signals signals = Signals.Metering, uint summingCount = 1)
        {
            var io = new Io(Slot, nextIo++, style, style + " " + nextIo, signals, summingCount);
            var component = new Component(io, 1, "1", signals, summingCount);
            NetManager.Instance.Domains.Register(io, component);
            return component;
        }

        public Result[] Route(Domain source, Domain destination) =>
            Router.RoutingServer.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address));

        private sealed class Client : IRoutingClient
        {
            public HostID ClientId => NetManager.Instance.LocalId;
            public void HandleRouteMade(Route route) { }
            public void HandleRouteInitialised(Route route) { }
            public void HandleRouteUnmade(Route route) { }
            public void HandleRouteAdjusted(Route route) { }
            public void HandleMakeRouteFailed(Route failedRoute, Result failureResult) { }
        }
    }

    [CollectionDefinition("Engine")]
    public sealed class EngineCollection : ICollectionFixture<EngineFixture> { }

    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Multiple, UseSynchronizationContext = false)]
    public sealed class QueryCallback : IQueryServiceCallback
    {
        public readonly ConcurrentQueue<Tuple<int, SubjectAndQueryResults[]>> Results = new ConcurrentQueue<Tuple<int, SubjectAndQueryResults[]>>();
        public readonly ConcurrentQueue<Tuple<int, SubjectAndQueryResults[]>> Refreshed = new ConcurrentQueue<Tuple<int, SubjectAndQueryResults[]>>();

        public void ProcessMessage(MsgEventArgs e) { }
        public void HandleQueryResults(SubjectCollection subjects, SubjectAndQueryResults[] results, int sessionId) => Results.Enqueue(Tuple.Create(sessionId, results));
        public void HandleRefreshedResults(SubjectAndQueryResults[] results, int sessionId) => Refreshed.Enqueue(Tuple.Create(sessionId, results));
        public void HandleRemovedResults(SubjectAndQueryResults[] results, int sessionId) { }
        public void HandleRefreshedSubjects(SubjectCollection subjects, int sessionId) { }
        public void HandleIsSessionBusyChanged(bool isBusy, int sessionId) { }
    }

    [Collection("Engine")]
    public class ClientServicesTests
    {
        private readonly EngineFixture fixture;

        public ClientServicesTests(EngineFixture fixture)
        {
            this.fixture = fixture;
        }

        private static void Until(Func<bool> condition)
        {
            var deadline = DateTime.UtcNow + TimeSpan.FromSeconds(20);
            while (!condition())
            {
                Assert.True(DateTime.UtcNow < deadline, "not in time");
                Thread.Sleep(20);
            }
        }

        private static IEnumerable<Address> Leaves(IEnumerable<SubjectAndQueryResults> results) =>
            results.SelectMany(r => r.QueryResults).GetMostNestedChildren(r => r.Nested).Select(r => r.Address);

        // The routes query service, opened as the audio server opens its services but over plain net.tcp on
        // 127.0.0.1: a client of 139's contract asks what is routed to a destination and hears the source that the
        // routing engine then routes to it. (Mono's WCF hands the reply to a two-way callback to the service's
        // dispatcher, so a client hears one announcement: it subscribes once its session's first answer is out.)
        [Fact]
        public void AClientOfTheRoutesQueryServiceOn127001SeesTheRouteTheEngineMakes()
        {
            var source = fixture.AddIo(IoStyle.Source);
            var destination = fixture.AddIo(IoStyle.Destination);

            var descriptor = fixture.Descriptors.Single(d => d.ServiceContractType == typeof(IRoutesQueryService));
            var service = new SplitPerSessionManagedService(descriptor.ServiceType, descriptor.ServiceContractType,
                new Binding[] { new NetTcpBinding(SecurityMode.None) });
            service.OpenService();
            Until(() => service.ServiceAvailable);
            Assert.StartsWith("net.tcp://127.0.0.1:", service.BaseAddresses.Single());

            var callback = new QueryCallback();
            var factory = new DuplexChannelFactory<IRoutesQueryService>(new InstanceContext(callback), new NetTcpBinding(SecurityMode.None),
                new EndpointAddress(service.BaseAddresses.Single()));
            var routes = factory.CreateChannel();
            Assert.True(routes.StartSession(new SubjectCollection(new AddressedSubject(destination.Address), IoStyle.Destination), 7));
            Thread.Sleep(500);
            routes.SubscribeCallback();

            Assert.Equal(new[] { Result.Ok }, fixture.Route(source, destination));
            Until(() => callback.Refreshed.Any());
            Assert.True(callback.Refreshed.TryPeek(out var refreshed));
            Assert.Equal(7, refreshed.Item1);
            Assert.Equal(new[] { source.Address }, Leaves(refreshed.Item2));

            ((IClientChannel)routes).Abort();
            service.CloseService();
        }
    
        // The routing query (what a subject may be routed to), as the routing query service runs it: the
        // routables of the grouped hosts without the subject itself and what carries none of its signals, no
        // host in no group; an addressing scope gives its own domains only; a grouping mode the query does not
        // know is refused.
        [Fact]
        public void TheRoutingQueryListsTheGroupedRoutablesOfTheSubjectsSignalsWithinItsScope()
        {
            var subject = fixture.AddIo(IoStyle.Destination);
            var compatible = fixture.AddIo(IoStyle.Source);
            var serial = fixture.AddIo(IoStyle.Source, Signals.Serial);
            Assert.True(NetManager.Instance.Domains.AssignToGroup(fixture.Host.Address, new GroupingID("Local")));
            var remote = new Host("Remote", new DeviceID("remote-1"), new Classification("Stagebox"));
            NetManager.Instance.Domains.Register(remote);

            var query = new ManualRoutablesQuery(QuerySubjects.BuildFromDomain(subject), fixture.Router) { GroupingMode = GroupingMode.None };
            var results = query.Run();
            Assert.Equal(new[] { fixture.Host.Address }, results.Select(r => r.Address));
            var leaves = results.GetMostNestedChildren(r => r.Nested).Select(r => r.Address).ToArray();
            Assert.Contains(compatible.Address, leaves);
            Assert.DoesNotContain(subject.Address, leaves);
            Assert.DoesNotContain(serial.Address, leaves);

            query.Filters.AddressingScope = AddressingScope.Build(new[] { compatible.Address });
            Assert.Equal(new[] { compatible.Address }, query.Run().Select(r => r.Address));

            query.GroupingMode = GroupingMode.Logical;
            query.Filters.AddressingScope = AddressingScope.Any;
            Assert.Throws<ArgumentOutOfRangeException>(() => query.Run());
        }

        // How a session's subjects are taken to domains: a range of addressed subjects maps each one, but not a
        // range that mixes I/O styles or is empty; a single subject maps its first subject only, and not one that
        // is switched off.
        [Fact]
        public void SubjectMappersTakeWholeRangesOfOneStyleAndTheFirstOfASingle()
        {
            var context = new Context();
            var first = fixture.AddIo(IoStyle.Source);
            var second = fixture.AddIo(IoStyle.Source);
            var destination = fixture.AddIo(IoStyle.Destination);
            SubjectCollection Subjects(params Subject[] subjects) => new SubjectCollection(subjects, IoStyle.Source, SubjectStyle.Range);

            var range = new SubjectRangeToDomainsMapper(context);
            var map = range.MapSubjectsToDomains(Subjects(new AddressedSubject(first.Address), new AddressedSubject(second.Address)));
            Assert.Equal(new Domain[] { first, second }, map.Domains);
            Assert.Null(range.MapSubjectsToDomains(Subjects(new AddressedSubject(first.Address), new AddressedSubject(destination.Address))));
            Assert.Null(range.MapSubjectsToDomains(Subjects()));

            var single = new SingleSubjectToDomainsMapper(context);
            Assert.Equal(new Domain[] { second }, single.MapSubjectsToDomains(Subjects(new AddressedSubject(second.Address), new AddressedSubject(first.Address))).Domains);
            Assert.Null(single.MapSubjectsToDomains(Subjects(new Subject(IoStyle.Off))));
        }

        // What the routes query answers for an input and for an output: the far end of each route, not the subject.
        [Fact]
        public void TheRoutesQueryAnswersTheFarEndOfAnInputsAndAnOutputsRoute()
        {
            var output = fixture.AddIo(IoStyle.Output);
            var input = fixture.AddIo(IoStyle.Input);
            Assert.Equal(new[] { Result.Ok }, fixture.Route(output, input));

            Assert.Equal(new[] { output.Address }, new RoutesQuery(QuerySubjects.BuildFromDomain(input), fixture.Router).RunAndGetAddresses());
            Assert.Equal(new[] { input.Address }, new RoutesQuery(QuerySubjects.BuildFromDomain(output), fixture.Router).RunAndGetAddresses());
        }

        // The auto-route query service reports a session that fails to begin (a subject collection holding a null
        // subject) as not started, as its contract says.
        [Fact]
        public void TheAutoRouteQueryServiceReportsASessionThatFailsToBeginAsNotStarted()
        {
            var descriptor = fixture.Descriptors.Single(d => d.ServiceContractType == typeof(IAutoRouteQueryService));
            var service = (IAutoRouteQueryService)Activator.CreateInstance(descriptor.ServiceType);

            Assert.False(service.StartSession(new SubjectCollection(new Subject[] { null }, IoStyle.Source, SubjectStyle.Multiple)));
            ((IDisposable)service).Dispose();
        }

        /// <summary>The session context a service gives its mappers: here, subjects by their address.</summary>
        private sealed class Context : ISessionContext
        {
            public Severity.SeverityTraceSource Trace { get; } = new Severity.SeverityTraceSource("ClientServicesTests");
            public Router RoutingContext => Router.Instance;
            public Domain ConvertSubjectToDomain(Subject subject) => NetManager.Instance.Domains.GetDomain(((AddressedSubject)subject).Address);
            public void SendMessage(MsgEventArgs message) { }
        }
    }
}
