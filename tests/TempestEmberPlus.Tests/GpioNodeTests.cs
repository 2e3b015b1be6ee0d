using System;
using System.Collections.Concurrent;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using EmberLib.Glow;
using EmberLib.Glow.Framing;
using PRIRORA.ConsoleIO;
using PRIRORA.EmberPlus;
using PRIRORA.GpiIO;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.RoutingEngine;
using PRIRORA.RoutingEngine.Streaming;
using PRIRORA.TempestEmberPlus.GPIO;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Platform.Composition;
using Xunit;

namespace TempestEmberPlus.Tests
{
    /// <summary>
    /// The GPIO tree (one GPI, one GPO) served by 068's Ember+ service on a free port, with the console's sub hosts and
    /// trigger IO registry composed as the audio server composes them, and a test slot of GPI IO to route with.
    /// </summary>
    public class GpioNodeTests
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(5);
        static readonly Host Console = new Host("Console", new DeviceID("ember-console"), new Classification("Console"));
        static readonly SignalTypeStreamerRegistry Streamers;
        static readonly Slot TestSlot;

        static GpioNodeTests()
        {
            NetManager.Instance.Domains.Register(Console);
            NetManager.Instance.LocalId = Console.HostID;
            Singleton<LocalHostProviderManager>.Instance.RegisterLocalHostProvider(new ConsoleHostProvider());
            new CompositionContainer(new TypeCatalog(typeof(SubHostLookup), typeof(LocalTriggerIORegistry)))
                .GetExportedValues<IServerBootstrapComponent>().ToArray();
            Streamers = new CompositionContainer(new AggregateCatalog(new AssemblyCatalog(typeof(Router).Assembly),
                new AssemblyCatalog(typeof(GpiSignalStreamer).Assembly))).GetExportedValue<SignalTypeStreamerRegistry>();
            TestSlot = new Slot(new SubHost(Console, 900, "Test"), 1, "Test", Arrangement.Full);
            NetManager.Instance.Domains.Register(TestSlot.Parent, TestSlot);
        }

        sealed class ConsoleHostProvider : IProvidesLocalHost
        {
            public Host LocalHost { get => Console; }
        }

        static Address VirtualGpioSlot(ushort number = 1) => SubHostLookup.Instance.GetSubHost(SubHostID.VirtualGpio).Address.CreateNested(number, IoStyle.System);

        // Line 1 (the one component) of an IO.
        static Address Line(Domain io) => NetManager.Instance.Domains.GetSubDomains(io.Address).Single().Address;

        // The node's IO, as registered under the Virtual GPIO sub host's slot 1.
        static Address NodeLine(IoStyle style) => Line(NetManager.Instance.Domains.GetSubDomains(VirtualGpioSlot(), style).Single());

        static Io TestIo(IoStyle style, ushort number)
        {
            var io = new Io(TestSlot, number, style, "T" + number, Signals.Gpi, 1);
            NetManager.Instance.Domains.Register(io, new Component(io, 1, "1", Signals.Gpi, 1));
            return io;
        }

        static void Route(Address source, Address dest)
        {
            var stream = new InternalStream(Console.HostID, Console.HostID, Signals.Gpi, source, dest);
            Assert.Equal(Result.Ok, Streamers.GetInternalSignalStreamer(stream, out _).ConfigureInternal(StateChange.Start, stream));
        }

        // tree: [0] GPIs: [0.0] GPI-1: [0.0.0] id, [0.0.1] status; [1] GPOs: [1.0] GPO-1: [1.0.0] id, [1.0.1] status
        [Fact]
        public void GpioStatesCrossBetweenEmberPlusAndTheRoutedLines()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var manager = EmberPlusServiceManager.Instance;
            ushort id = manager.CreateService(port, new GpioEmberPlusNode(1, 1));
            Assert.Null(NetManager.Instance.Domains.GetDomain(VirtualGpioSlot()));
            Assert.True(manager.StartService(id));

            // A GPI source of the test drives the GPO node's line: its state is pushed to the controller.
            var testSource = new GpiSignalSource(1, 1);
            var testSourceIo = TestIo(IoStyle.Source, 1);
            Assert.True(GpiIoRegistry.Instance.Sources.Register(testSource, testSourceIo));
            Route(Line(testSourceIo), NodeLine(IoStyle.Destination));
            // The GPI node's line drives a test destination: a controller's write fires it.
            var testDest = new GpiSignalDest(2, 1);
            var testDestIo = TestIo(IoStyle.Destination, 2);
            Assert.True(GpiIoRegistry.Instance.Dests.Register(testDest, testDestIo));
            Route(NodeLine(IoStyle.Source), Line(testDestIo));

            using (var controller = new Controller(port))
            {
                Assert.Equal(new[] { ("1.0.0", "id", "1"), ("1.0.1", "status", "false") }, controller.Directory(1, 0));

                testSource.GenerateOutput(new GpoCollection(new Gpo(1, Gpo.State.On)));
                Assert.Equal(new[] { ("1.0.1", "status", "true") }, controller.Next());

                controller.Set("true", 0, 0, 1);
                Assert.Equal(new[] { ("0.0.1", "status", "true") }, controller.Next());
                Assert.True(SpinWait.SpinUntil(() => testDest.States.GetGpioState(1) == Gpio.State.Set, Timeout));
                // The GPO's status is read-only: a controller's write is refused with the current state.
                controller.Set("false", 1, 0, 1);
                Assert.Equal(new[] { ("1.0.1", "status", "true") }, controller.Next());
            }

            // Stopping hides the tree, and hidden nodes leave the IO registry.
            manager.StopService(id);
            Assert.Empty(NetManager.Instance.Domains.GetSubDomains(VirtualGpioSlot(), IoStyle.Source));
            manager.DestroyService(id);
        }

        // Grouped GPIs fill one routing slot per group after the offset, labelled by the group's full range; shown nodes
        // register, hidden ones leave.
        [Fact]
        public void GroupedGpisTakeOneSlotPerGroupAndFollowVisibility()
        {
            var gpis = new GpiListEmberPlusNode(65, 64, 10, "GPI ");
            gpis.Hidden = true;
            gpis.Hidden = false;

            var slots = SubHostLookup.Instance.GetSubHost(SubHostID.VirtualGpio).SubDomains.OfType<Slot>().Where(s => s.Number > 10)
                .ToDictionary(s => s.Number, s => (s.Name, NetManager.Instance.Domains.GetSubDomains(s.Address, IoStyle.Source).Length));
            Assert.Equal(("GPI 1-64", 64), slots[11]);
            Assert.Equal(("GPI 65-128", 1), slots[12]);
            Assert.Equal(2, slots.Count);

            gpis.Hidden = true;
            Assert.Empty(NetManager.Instance.Domains.GetSubDomains(VirtualGpioSlot(11), IoStyle.Source));
        }

        /// <summary>A controller on 127.0.0.1: sends framed Glow and lists each root it gets back.</summary>
        sealed class Controller : IDisposable
        {
            readonly TcpClient tcp = new TcpClient();
            readonly BlockingCollection<GlowContainer> roots = new BlockingCollection<GlowContainer>();
            readonly GlowReader reader;

            public Controller(int port)
            {
                reader = new GlowReader((s, e) => roots.Add((GlowContainer)e.Root), (s, e) => { });
                Assert.True(tcp.ConnectAsync(IPAddress.Loopback, port).Wait(Timeout));
                new Thread(() =>
                {
                    var buffer = new byte[512];
                    try
                    {
                        int count;
                        while ((count = tcp.GetStream().Read(buffer, 0, buffer.Length)) > 0) reader.ReadBytes(buffer, 0, count);
                    }
                    catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is InvalidOperationException) { }
                }) { IsBackground = true }.Start();
            }

            void Send(GlowElement element)
            {
                var root = GlowRootElementCollection.CreateRoot();
                root.Insert(element);
                var output = new GlowOutput(true, 64, 0, (s, e) => tcp.GetStream().Write(e.FramedPackage, 0, e.FramedPackageLength));
                root.Encode(output);
                output.Finish();
            }

            public void Set(string value, params int[] path)
            {
                Assert.True(GlowValue.TryParse(value, (int)ParameterType.Boolean, CultureInfo.InvariantCulture, out GlowValue glowValue));
                Send(new GlowQualifiedParameter(path) { Value = glowValue });
            }

            public (string, string, string)[] Directory(params int[] path)
            {
                var node = new GlowQualifiedNode(path);
                node.Insert(new GlowCommand((int)CommandType.GetDirectory));
                Send(node);
                return Next();
            }

            public (string, string, string)[] Next()
            {
                Assert.True(roots.TryTake(out GlowContainer root, Timeout), "no reply within the time limit");
                var listing = new Listing();
                listing.Walk(root);
                return listing.Items.ToArray();
            }

            public void Dispose()
            {
                tcp.Close();
                reader.Dispose();
            }
        }

        /// <summary>Each parameter of a reply as (path, identifier, value text).</summary>
        class Listing : GlowWalker
        {
            public readonly System.Collections.Generic.List<(string, string, string)> Items = new System.Collections.Generic.List<(string, string, string)>();

            protected override void OnParameter(GlowParameterBase glow, int[] path) => Items.Add((string.Join(".", path), glow.Identifier, glow.Value?.ToString()?.ToLowerInvariant()));
            protected override void OnNode(GlowNodeBase glow, int[] path) { }
            protected override void OnCommand(GlowCommand glow, int[] path) { }
            protected override void OnMatrix(GlowMatrixBase glow, int[] path) { }
            protected override void OnStreamEntry(GlowStreamEntry glow) { }
            protected override void OnFunction(GlowFunctionBase glow, int[] path) { }
            protected override void OnInvocationResult(GlowInvocationResult glow) { }
            protected override void OnTemplate(GlowTemplateBase glow, int[] path) { }
        }
    }
}
