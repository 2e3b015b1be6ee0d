using System.ComponentModel.Composition.Hosting;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.Remote.Querying.RoutingProperties;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.Routing.Remote.Tests
{
    public class RemoteRoutingTests
    {
        private sealed class Client : IRoutingClient
        {
            public HostID ClientId => NetManager.Instance.LocalId;
            public void HandleRouteMade(Route route) { }
            public void HandleRouteInitialised(Route route) { }
            public void HandleRouteUnmade(Route route) { }
            public void HandleRouteAdjusted(Route route) { }
            public void HandleMakeRouteFailed(Route failedRoute, Result failureResult) { }
        }

        private sealed class Subjects : IProvidesSubjects
        {
            public SubjectCollection SubjectCollection { get; set; }
            public bool SubjectsAreRouted { get; set; }
        }

        /// <summary>The client's view of a domain and what is below it, routed or not to <paramref name="subject"/>.</summary>
        private static RoutingQueryResult View(Address subject, Domain domain, params Domain[] nested) => new RoutingQueryResult
        {
            Address = domain.Address,
            DisplayName = domain.Name,
            IoStyle = domain.IOStyle,
            SubjectIsRoutable = true,
            SubjectIsRouted = RouteDatabase.Instance.GetRoute(subject, domain.Address) != null,
            Nested = new System.Collections.Generic.List<RoutingQueryResult>(System.Linq.Enumerable.Select(nested, d => View(subject, d))),
        };

        // The engine (composed as the program composes it) routes a source to a destination; the
        // client's view of the destination, refreshed from a new query, shows the route on the
        // same result instances, and the source can no longer be made to it, only unmade.
        [Fact]
        public void TheClientViewFollowsARouteTheEngineMade()
        {
            var net = NetManager.Instance;
            var host = new Host("Desk", new DeviceID("desk-1"), new Classification("Console"));
            net.Domains.Register(host);
            net.LocalId = host.HostID;
            var slot = new Slot(new SubHost(host, 1, "IO"), 1, "Meters", Arrangement.Full);
            net.Domains.Register(slot.Parent, slot);
            var container = new CompositionContainer(new AssemblyCatalog(typeof(Router).Assembly));
            var router = container.GetExportedValue<Router>();
            router.RouteStreamer.RegisterStreamingNode(container.GetExportedValue<DynamicStreamingNode.Factory>().BuildNode(host));
            RoutingClientRegistry.Register(host.HostID, new Client());
            Component Add(ushort number, IoStyle style)
            {
                var io = new Io(slot, number, style, style.ToString(), Signals.Metering, 1);
                var component = new Component(io, 1, "1", Signals.Metering, 1);
                net.Domains.Register(io, component);
                return component;
            }
            var source = Add(1, IoStyle.Source);
            var destination = Add(2, IoStyle.Destination);
            var subject = new AddressedSubject(source.Address);
            var subjects = new Subjects { SubjectCollection = new SubjectCollection(subject, subject.IOStyle, 1) };
            var view = View(source.Address, destination.Parent, destination);
            var component = view.Nested[0];

            Assert.Equal(new[] { Result.Ok }, router.RoutingServer.MakeRoutes(new AddressedRoutesSpecifier(source.Address, destination.Address)));
            view.UpdateFrom(View(source.Address, destination.Parent, destination));
            var actions = GroupingModeAwareRoutingProperties.Build(new RoutingPropertiesParams(subjects, new[] { component }));

            Assert.Same(component, view.Nested[0]);
            Assert.True(component.SubjectIsRouted);
            Assert.True(view.SubjectIsRoutedToAnyDescendants());
            Assert.False(component.SubjectIsRoutableButNotRouted());
            Assert.True(subjects.SubjectsAreSources());
            Assert.False(actions.RoutesCanBeMade);
            Assert.True(actions.RoutesCanBeUnmadeToSubjects);
        }
    }
}
