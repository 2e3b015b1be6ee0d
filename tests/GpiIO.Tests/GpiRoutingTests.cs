using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading;
using PRIRORA.GpiIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.IO;
using PRIRORA.RoutingEngine.Streaming;
using Xunit;

namespace PRIRORA.GpiIO.Tests
{
    /// <summary>
    /// One console host whose signal streamers are composed by MEF from the routing engine and
    /// GpiIO, as the routing engine's host composes them; its GPI IOs are registered in the GPI
    /// registry as the console's IO registry does.
    /// </summary>
    public sealed class GpiNetFixture
    {
        private ushort nextIo = 1;

        public GpiNetFixture()
        {
            var net = NetManager.Instance;
            Host = new Host("Desk", new DeviceID("gpi-desk"), new Classification("Console"));
            net.Domains.Register(Host);
            net.LocalId = Host.HostID;
            Slot = new Slot(new SubHost(Host, 1, "IO"), 1, "GPIO", Arrangement.Full);
            net.Domains.Register(Slot.Parent, Slot);

            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(Router).Assembly), new AssemblyCatalog(typeof(GpiSignalStreamer).Assembly)));
            Streamers = container.GetExportedValue<SignalTypeStreamerRegistry>();
        }

        public Host Host { get; }
        public Slot Slot { get; }
        public SignalTypeStreamerRegistry Streamers { get; }

        /// <summary>A GPI IO of <paramref name="legs"/> components; returns the components' addresses.</summary>
        public Address[] AddIo(IoStyle style, int legs, out Io io)
        {
            var ioDomain = io = new Io(Slot, nextIo++, style, "GPI " + nextIo, Signals.Gpi, 1);
            var parts = Enumerable.Range(1, legs).Select(n => new Component(ioDomain, (ushort)n, n.ToString(), Signals.Gpi, 1)).ToArray();
            NetManager.Instance.Domains.Register(new Domain[] { io }.Concat(parts).ToArray());
            return parts.Select(c => c.Address).ToArray();
        }

        public GpiSignalSource AddSource(int legs, out Address[] legAddresses)
        {
            legAddresses = AddIo(IoStyle.Source, legs, out var io);
            var source = new GpiSignalSource(io.Number, legs);
            Assert.True(GpiIoRegistry.Instance.Sources.Register(source, io));
            return source;
        }

        public GpiSignalDest AddDest(int legs, out Address[] legAddresses)
        {
            legAddresses = AddIo(IoStyle.Destination, legs, out var io);
            var dest = new GpiSignalDest(io.Number, legs);
            Assert.True(GpiIoRegistry.Instance.Dests.Register(dest, io));
            return dest;
        }

        /// <summary>Starts or stops a GPI stream within the host with the streamer the registry nominates for it.</summary>
        public Result Configure(StateChange change, Address source, Address dest)
        {
            var stream = new InternalStream(Host.HostID, Host.HostID, Signals.Gpi, source, dest);
            return Streamers.GetInternalSignalStreamer(stream, out _).ConfigureInternal(change, stream);
        }
    }

    [CollectionDefinition("GpiNet")]
    public sealed class GpiNetCollection : ICollectionFixture<GpiNetFixture> { }

    [Collection("GpiNet")]
    public class GpiRoutingTests
    {
        private readonly GpiNetFixture net;

        public GpiRoutingTests(GpiNetFixture net)
        {
            this.net = net;
        }

        private static List<Gpi> Record(GpiSignalDest dest)
        {
            var seen = new List<Gpi>();
            dest.DetectedActivity += (s, e) => { lock (seen) seen.AddRange(((GpiCollection)e.Data).GpiList); };
            return seen;
        }

        private static void WaitFor(Func<bool> condition)
        {
            Assert.True(SpinWait.SpinUntil(condition, TimeSpan.FromSeconds(5)));
        }

        // A stream from source line 2 to destination line 1, started through the streamer the
        // registry nominates for GPI: a pulse on the source's line 2 turns the destination's
        // line 1 on, and off again when the pulse expires.
        [Fact]
        public void APulseReachesTheRoutedDestinationLineAndEnds()
        {
            var source = net.AddSource(2, out var sourceLegs);
            var dest = net.AddDest(2, out var destLegs);
            var seen = Record(dest);

            Assert.Equal(Result.Ok, net.Configure(StateChange.Start, sourceLegs[1], destLegs[0]));

            source.GenerateOutput(new GpoCollection(new Gpo(2, Gpo.State.PulseOn)));
            Assert.Equal(Gpio.State.Set, dest.States.GetGpioState(1));

            WaitFor(() => { lock (seen) return seen.Count == 2; });
            Assert.Equal(new[] { "[1:On]", "[1:Off]" }, seen.Select(g => g.ToString()));
            Assert.Equal(Gpio.State.NotSet, dest.States.GetGpioState(1));
            Assert.Equal(Gpio.State.Unknown, dest.States.GetGpioState(2));
            Assert.Equal(Gpio.State.NotSet, source.States.GetGpioState(2));
        }

        // Addresses that name no registered GPI IO, a route made twice and a route never made
        // are refused with their own results.
        [Fact]
        public void TheGpiRouterRefusesUnknownEndsAndRepeatedRoutes()
        {
            net.AddSource(1, out var sourceLegs);
            net.AddDest(1, out var destLegs);
            var stray = net.AddIo(IoStyle.Source, 1, out _)[0];

            Assert.Equal(Result.UnknownSource, net.Configure(StateChange.Start, stray, destLegs[0]));
            Assert.Equal(Result.UnknownDestination, net.Configure(StateChange.Start, sourceLegs[0], stray));
            Assert.Equal(Result.GeneralError, net.Configure(StateChange.Stop, sourceLegs[0], destLegs[0]));
            Assert.Equal(Result.Ok, net.Configure(StateChange.Start, sourceLegs[0], destLegs[0]));
            Assert.Equal(Result.GeneralError, net.Configure(StateChange.Start, sourceLegs[0], destLegs[0]));
            Assert.Equal(Result.Ok, net.Configure(StateChange.Stop, sourceLegs[0], destLegs[0]));
        }

        // A destination takes only its routed source line, reports a line once per change, and
        // hears nothing once the route is unmade.
        [Fact]
        public void ADestinationFollowsOnlyItsRoutedLineAndOnlyOnChange()
        {
            var source = net.AddSource(3, out var sourceLegs);
            var dest = net.AddDest(1, out var destLegs);
            var seen = Record(dest);
            Assert.Equal(Result.Ok, net.Configure(StateChange.Start, sourceLegs[2], destLegs[0]));

            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
            source.GenerateOutput(new GpoCollection(new Gpo(3, Gpo.State.On)));
            source.GenerateOutput(new GpoCollection(new Gpo(3, Gpo.State.On)));
            Assert.Equal(Result.Ok, net.Configure(StateChange.Stop, sourceLegs[2], destLegs[0]));
            source.GenerateOutput(new GpoCollection(new Gpo(3, Gpo.State.Off)));

            Assert.Equal(new[] { "[1:On]" }, seen.Select(g => g.ToString()));
            Assert.Equal(Gpio.State.Set, dest.States.GetGpioState(1));
        }

        // A deactivating pulse holds a line off and turns it back on at expiry; a later output
        // that already moved the line leaves the expiry with nothing to do.
        [Fact]
        public void ADeactivatingPulseRestoresTheLineUnlessItMovedMeanwhile()
        {
            var source = net.AddSource(2, out _);
            var activity = new List<string>();
            source.GeneratedActivity += (s, e) => { lock (activity) activity.Add(e.Data.ToString()); };

            source.GenerateOutput(new GpoCollection(new List<Gpo> { new Gpo(1, Gpo.State.PulseOff), new Gpo(2, Gpo.State.PulseOn) }));
            Assert.Equal(Gpio.State.NotSet, source.States.GetGpioState(1));
            source.GenerateOutput(new GpoCollection(new Gpo(2, Gpo.State.Off)));

            WaitFor(() => source.States.GetGpioState(1) == Gpio.State.Set);
            Thread.Sleep(300);
            lock (activity)
                Assert.Equal(new[] { "[[1:Off][2:On]]", "[[2:Off]]", "[[1:On]]" }, activity);
        }

        // Each registry keys its members by uid: a member registered twice is refused, and the
        // registry's StatesChanged carries the latest states of every member.
        [Fact]
        public void RegistriesRefuseARepeatedUidAndReportEveryMembersLatestStates()
        {
            var first = new GpiSignalSource(90, 1);
            var second = new GpiSignalSource(91, 1);
            GpiStatesListValueEventArgs reported = null;
            GpiSignalSourceRegistry.Instance.StatesChanged += (s, e) => reported = e;

            first.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
            second.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.Off)));

            Assert.Throws<ArgumentException>(() => GpiSignalSourceRegistry.Instance.Register(first));
            var latest = reported.GpiStates.Where(a => a.GpioPortUid == first.Uid || a.GpioPortUid == second.Uid)
                .ToDictionary(a => a.GpioPortUid, a => a.GpioCollection.GetGpioState(1));
            Assert.Equal(Gpio.State.Set, latest[first.Uid]);
            Assert.Equal(Gpio.State.NotSet, latest[second.Uid]);
        }

        // A disposed member leaves its registry: later StatesChanged reports carry none of its
        // states.
        [Fact]
        public void RegistriesStopReportingADisposedMember()
        {
            var gone = new GpiSignalSource(92, 1);
            var source = new GpiSignalSource(93, 1);
            var goneDest = new GpiSignalDest(92, 1);
            var dest = new GpiSignalDest(93, 1);
            goneDest.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(source, 0), 0);
            dest.SourceSummer.AddSource(new RoutableLeg<IGpiSource>(source, 0), 0);
            GpiStatesListValueEventArgs sources = null;
            GpoStatesListValueEventArgs dests = null;
            GpiSignalSourceRegistry.Instance.StatesChanged += (s, e) => sources = e;
            GpiSignalDestRegistry.Instance.StatesChanged += (s, e) => dests = e;

            gone.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
            gone.Dispose();
            goneDest.Dispose();
            source.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.Off)));

            Assert.Contains(sources.GpiStates, a => a.GpioPortUid == source.Uid);
            Assert.DoesNotContain(sources.GpiStates, a => a.GpioPortUid == gone.Uid);
            Assert.Contains(dests.GpoStates, a => a.GpioPortUid == dest.Uid);
            Assert.DoesNotContain(dests.GpoStates, a => a.GpioPortUid == goneDest.Uid);
        }
    }
}
