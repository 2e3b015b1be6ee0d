using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Threading;
using PRIRORA.DisplayUtils;
using PRIRORA.IONet;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.Routing.Remote;
using PRIRORA.Routing.Remote.Querying;
using PRIRORA.Routing.ViewModels;
using PRIRORA.Routing.ViewModels.XyRouting;
using Xunit;

namespace Routing.ViewModels.Tests
{
    /// <summary>
    /// The routing view models as a menu holds them: the WPF application on a UI thread of its own, and the answers of
    /// the routing engine's query services (139's contract) handed to them as their service client hands them on.
    /// </summary>
    public class RoutingViewModelsTests
    {
        static RoutingViewModelsTests()
        {
            var started = new ManualResetEvent(false);
            new Thread(() =>
            {
                // Mono's application takes the dispatcher of its thread only once the thread has one.
                Assert.NotNull(Dispatcher.CurrentDispatcher);
                new System.Windows.Application();
                started.Set();
                Dispatcher.Run();
            }) { IsBackground = true }.Start();
            started.WaitOne();
        }

        private static readonly Address Desk = new Address(new HostID(7));

        private static Address Io(ushort slot, ushort io, IoStyle style) => Desk.CreateNested(1).CreateNested(slot).CreateNested(io, style);

        /// <summary>An I/O of the desk and its one component, as the routes query answers it for a subject.</summary>
        private static RoutingQueryResult Route(ushort io, string name, bool routed) => new RoutingQueryResult
        {
            Address = Io(2, io, IoStyle.Destination),
            DisplayName = name,
            IoStyle = IoStyle.Destination,
            Nested = new List<RoutingQueryResult>
            {
                new RoutingQueryResult { Address = Io(2, io, IoStyle.Destination).CreateNested(1), DisplayName = name + "/1", SubjectIsRouted = routed },
            },
        };

        private static readonly AddressedSubject Source = new AddressedSubject(Io(1, 1, IoStyle.Source));

        private static SubjectAndQueryResults[] Answer(params RoutingQueryResult[] routes) =>
            new[] { new SubjectAndQueryResults(Source, routes, 1) };

        // The routes query service answers, for the session of the routed domains list, the destination the source is
        // routed to; the list shows it, routed, and the list of another session shows nothing.
        [Fact]
        public void TheRoutedDomainsListShowsTheRouteTheEngineAnswers()
        {
            var routed = new RoutedDomainsQueryViewModel(new ServiceClientContextProvider("Test"));
            var other = new RoutedDomainsQueryViewModel(new ServiceClientContextProvider("Test"));
            IQueryServiceCallback service = new QueryServiceClient<IRoutesQueryService>.Callback(QueryServiceClientProvider.Instance.RoutedServiceClient);

            service.HandleQueryResults(new SubjectCollection(Source, IoStyle.Source), Answer(Route(3, "Mon L", true)), routed.SessionId);

            var shown = Assert.Single(routed.ResultsTreeFirst);
            Assert.Equal("Mon L", shown.Name);
            Assert.True(shown.IsDestination);
            Assert.True(Assert.Single(shown).SubjectIsRouted);
            Assert.Empty(other.ResultsTreeFirst);
        }

        // A refreshed route changes in place, a route the refresh adds is listed after it, and a removed one goes.
        [Fact]
        public void TheRoutedDomainsListKeepsInStepWithRefreshedAndRemovedRoutes()
        {
            var routed = new RoutedDomainsQueryViewModel(new ServiceClientContextProvider("Test"));
            routed.BuildResults(new SubjectCollection(Source, IoStyle.Source), Answer(Route(3, "Mon L", true)));
            var monL = routed.ResultsTreeFirst.Single();

            routed.RefreshInResults(Answer(Route(3, "Mon L", false), Route(4, "Mon R", true)));

            var shown = routed.ResultsTreeFirst.ToArray();
            Assert.Equal(new[] { "Mon L", "Mon R" }, shown.Select(result => result.Name));
            Assert.Same(monL, shown[0]);
            Assert.False(monL.Single().SubjectIsRouted);

            routed.RemoveFromResults(Answer(Route(3, "Mon L", false)));
            Assert.Equal("Mon R", routed.ResultsTreeFirst.Single().Name);
        }

        // The subject counts as routed while the routes query answers any route for it; the change is announced only when
        // that flips, and answers before the first full one are ignored.
        [Fact]
        public void SubjectIsRoutedIsAnnouncedOnlyWhenItFlips()
        {
            var query = new SubjectIsRoutedQueryViewModel();
            var changes = 0;
            query.SubjectIsRoutedChanged += (sender, e) => changes++;

            query.RefreshInResults(Answer(Route(3, "Mon L", true)));
            Assert.False(query.SubjectIsRouted);

            query.BuildResults(new SubjectCollection(Source, IoStyle.Source), Answer(Route(3, "Mon L", true)));
            query.RefreshInResults(Answer(Route(4, "Mon R", true)));
            Assert.True(query.SubjectIsRouted);
            Assert.Equal(1, changes);

            query.RemoveFromResults(Answer());
            Assert.False(query.SubjectIsRouted);
            Assert.Equal(2, changes);
        }

        // Selecting a result of a level lists its shown children at the next level, and nothing deeper.
        [Fact]
        public void TheTreeListsTheShownChildrenOfTheResultSelected()
        {
            var device = new RoutingQueryResult
            {
                Address = Desk.CreateNested(1).CreateNested(2), DisplayName = "Outputs",
                Nested = new List<RoutingQueryResult> { Route(3, "Mon L", false), Route(4, "Mon R", false), Route(5, "Spare", false) },
            };
            device.Nested[2].IsHidden = true;
            var tree = new QueryResultsTreeViewModel { Level1 = new System.Collections.ObjectModel.ObservableCollection<RoutingQueryResultViewModel>(new[] { device }.BuildViewModels()) };
            var outputs = tree.Level1.Single();

            outputs.IsSelected = true;
            ((IMultiListSelector)tree).RefreshSelections(0, new[] { outputs }, new RoutingQueryResultViewModel[0]);

            Assert.Equal(new[] { "Mon L", "Mon R" }, tree.Level2.Select(result => result.Name));
            Assert.Empty(tree.Level3);
        }

        /// <summary>A destination component, routed or not to the subject.</summary>
        private static RoutingQueryResult Destination(ushort io, bool routed) => new RoutingQueryResult
        {
            Address = Io(2, io, IoStyle.Destination).CreateNested(1), DisplayName = "Out " + io, IoStyle = IoStyle.Destination,
            SubjectIsRoutable = true, SubjectIsRouted = routed,
        };

        // One route per row of the XY grid: requesting a source for a destination already routed from another marks
        // that route to be unmade; asking again cancels the request.
        [Fact]
        public void AnXyRequestInARowMarksTheRouteMadeInItToBeUnmade()
        {
            var grid = new QueryResultsXyRoutingViewModel();
            var built = new ManualResetEventSlim();
            grid.BuiltQueryResults += (sender, e) => built.Set();
            var query = new XyDataRoutableDomainsQueryViewModel(grid);
            var a = new AddressedSubject(Io(1, 1, IoStyle.Source));
            var b = new AddressedSubject(Io(1, 2, IoStyle.Source));

            query.BuildResults(new SubjectCollection(new[] { a, b }, IoStyle.Source, SubjectStyle.FullName),
                               new[] { new SubjectAndQueryResults(a, new[] { Destination(3, true) }, 1),
                                       new SubjectAndQueryResults(b, new[] { Destination(3, false) }, 1) });
            Assert.True(built.Wait(10000));
            var made = grid.QueryResults[0][0];
            var requested = grid.QueryResults[1][0];

            requested.OnToggleRequested();
            Assert.True(made.RouteWillBeUnmadeByNewRoute);
            Assert.True(requested.IsChangeRequested);

            requested.OnToggleRequested();
            Assert.False(made.RouteWillBeUnmadeByNewRoute);
            Assert.False(requested.IsChangeRequested);
        }

        private static RoutingQueryResult Result(Address address, string name, params RoutingQueryResult[] nested) =>
            new RoutingQueryResult { Address = address, DisplayName = name, Nested = nested.ToList() };

        private static RoutingQueryResult Ring(Address ring)
        {
            var device = ring.CreateNested(2).CreateNested(1);
            var result = Result(ring, "Ring", Result(ring.CreateNested(1), "Small"),
                                Result(ring.CreateNested(2), "Large", Result(device, "Device",
                                    Result(device.CreateNested(1, IoStyle.Source), "In 1", Result(device.CreateNested(1, IoStyle.Source).CreateNested(1), "In 1/1")),
                                    Result(device.CreateNested(2, IoStyle.Source), "In 2", Result(device.CreateNested(2, IoStyle.Source).CreateNested(1), "In 2/1")))));
            result.ArrangementOfNested = PRIRORA.IONet.Domains.Arrangement.SingleChainRing;
            return result;
        }

        // A ring whose larger device wraps one device of two I/Os with a component each is shown as those two I/Os.
        [Fact]
        public void AWrappedDeviceIsShownAsItsIOsWhenTheyHoldEqualCounts()
        {
            var top = Ring(new Address(new HostID(8)));

            var built = XyRoutableDomainsViewModelFactory.Build(top, top);

            Assert.Equal(new[] { "In 1", "In 2" }, built.Nested.Select(domain => domain.DisplayName));
        }

        // The same ring inside a wrapper of one child: the unwrapping follows the ring's larger device, as the depth did.
        [Fact]
        public void AWrappedRingIsUnwrappedThroughItsLargerDevice()
        {
            var wrap = new Address(new HostID(9));
            var top = Result(wrap, "Wrap", Ring(wrap.CreateNested(1)));

            var built = XyRoutableDomainsViewModelFactory.Build(top, top);

            Assert.Equal(new[] { "In 1", "In 2" }, built.Nested.Select(domain => domain.DisplayName));
        }
    }
}
