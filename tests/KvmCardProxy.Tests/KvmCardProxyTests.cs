using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.GpiIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.KvmCardProxy;
using PRIRORA.KvmCardProxy.KvmControl;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.RoutingAssignerArgs;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;
using Xunit;
using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;

namespace KvmCardProxy.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        public TestAssigner() : base(64, 64) { }
    }

    /// <summary>The environment the audio server gives the proxies: its I/O network and GPI registry.</summary>
    internal sealed class TestEnvironment : IEnvironment
    {
        public TestEnvironment()
        {
            Services.Register(NetManager.Instance);
            Services.Register(GpiIoRegistry.Instance);
        }

        public Container Services { get; } = new Container();
    }

    /// <summary>
    /// The audio server's proxy manager, started off a console, with a surface's card information
    /// control, a display of the proxy list, the proxies announced, and the server's mixer sub host.
    /// </summary>
    internal sealed class Server
    {
        public static readonly Lazy<Server> Instance = new Lazy<Server>(() => new Server());

        public readonly KvmCardProxyManager Manager;
        public readonly EventAssignerControl CardInformation;
        public readonly List<KvmCardProxyListValueEventArgs> ProxyLists = new List<KvmCardProxyListValueEventArgs>();
        public readonly List<PRIRORA.KvmCardProxy.KvmCardProxy> Announced = new List<PRIRORA.KvmCardProxy.KvmCardProxy>();
        public readonly TestEnvironment Environment = new TestEnvironment();
        public readonly SubHost Mixer;

        private Server()
        {
            GC.KeepAlive(new TestAssigner());
            CardInformation = new EventAssignerControl("SurfaceKvmCardInformation");
            Manager = Singleton<KvmCardProxyManager>.Instance;
            Manager.KvmCardProxyCreatedOrChanged += (s, e) => { lock (Announced) Announced.Add(e.KvmCardProxy); };
            Manager.Initialise();
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(CardInformation, "Kvm Card Information", AssignerRegularity.KvmCardInformation, 0);
            var display = new EventAssignerControl("ProxyInformationDisplay");
            display.DisplayChanged += (s, e) => { lock (ProxyLists) ProxyLists.Add((KvmCardProxyListValueEventArgs)e); };
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(display, "Kvm Card Proxy Information", AssignerRegularity.KvmCardInformation, 0);

            var host = new Host("Server", new DeviceID("kvm-proxy-server"), new Classification("Console"));
            NetManager.Instance.Domains.Register(host);
            Mixer = new SubHost(host, 1, "Mixer");
            NetManager.Instance.Domains.Register(Mixer);
        }

        public void ReportCards(params (string Serial, short Surface)[] cards)
        {
            CardInformation.Send(new KvmCardListValueEventArgs { KvmCardList = cards.Select(c => new KvmCardValueEventArgs(c.Serial, c.Surface)).ToList() });
        }

        public PRIRORA.KvmCardProxy.KvmCardProxy Proxy(SurfaceId surface) => Manager.KvmCardProxies.SingleOrDefault(p => p.HostSurfaceId.Equals(surface));

        public static SurfaceId Networked(int connectionIndex) => new SurfaceId(ConnectivityMode.Network, connectionIndex);

        public static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 500; i++)
            {
                if (condition()) return true;
                Thread.Sleep(10);
            }
            return false;
        }
    }

    public class KvmCardProxyTests
    {
        private static Server S => Server.Instance.Value;

        private static (string, string) KindAndSerial(PRIRORA.KvmCardProxy.KvmCardProxy proxy) => (proxy.GetType().Name, proxy.Serial);

        // Off a console the manager starts with a virtual card on connection 1; a card that a
        // surface reports gets a physical proxy, and the displays are sent the new list.
        [Fact]
        public void A_card_a_surface_reports_gets_a_physical_proxy_beside_the_virtual_one_made_at_start()
        {
            S.ReportCards(("KVM2", (short)Server.Networked(2)));

            Assert.True(Server.Wait(() => S.Proxy(Server.Networked(2)) != null));
            Assert.Equal(("VirtualKvmCardProxy", "Fake1"), KindAndSerial(S.Proxy(Server.Networked(1))));
            Assert.Equal(("PhysicalKvmCardProxy", "KVM2"), KindAndSerial(S.Proxy(Server.Networked(2))));
            Assert.True(Server.Wait(() => { lock (S.ProxyLists) return S.ProxyLists.Any(l => l.KvmCardList.Any(c => c.Serial == "KVM2" && c.HostSurfaceId == (short)Server.Networked(2))); }));
        }
        // A card reported on a connection that already has a proxy keeps that proxy (here a
        // virtual one); only a changed serial is taken over and announced, and an entry whose
        // surface id has no valid mode is skipped while the rest of the list is still added.
        [Fact]
        public void A_known_surface_keeps_its_proxy_and_only_a_new_serial_is_announced()
        {
            var forced = S.Manager.ForceMainSurfaceKvmCardProxies(new HashSet<short> { 3 });
            var proxy = forced.Single();
            Assert.Equal(("VirtualKvmCardProxy", "Fake3"), KindAndSerial(proxy));

            S.ReportCards(("BAD", unchecked((short)0x7F03)), ("KVM3", (short)Server.Networked(3)));
            Assert.True(Server.Wait(() => proxy.Serial == "KVM3"));
            S.ReportCards(("KVM3", (short)Server.Networked(3)), ("KVM7", (short)Server.Networked(7)));
            Assert.True(Server.Wait(() => S.Proxy(Server.Networked(7)) != null));

            Assert.Same(proxy, S.Proxy(Server.Networked(3)));
            Assert.Equal(("VirtualKvmCardProxy", "KVM3"), KindAndSerial(proxy));
            Assert.DoesNotContain(S.Manager.KvmCardProxies, p => p.Serial == "BAD");
            lock (S.Announced) Assert.Equal(2, S.Announced.Count(p => p == proxy));
        }

        // Forcing the main surface's connections makes proxies only where none stands and returns
        // only those: virtual ("Fake") off a console, physical ones awaiting their card ("Pending")
        // on a console.
        [Fact]
        public void Forcing_main_surface_proxies_makes_only_the_missing_ones_physical_only_on_a_console()
        {
            var offConsole = S.Manager.ForceMainSurfaceKvmCardProxies(new HashSet<short> { 4 });
            var platform = ProcessUtil.HardwarePlatform;
            ProcessUtil.SetHardwarePlatform(HardwarePlatform.TempestConsole);
            try
            {
                var onConsole = S.Manager.ForceMainSurfaceKvmCardProxies(new HashSet<short> { 4, 5 });

                Assert.Equal(("VirtualKvmCardProxy", "Fake4"), KindAndSerial(offConsole.Single()));
                Assert.Equal(("PhysicalKvmCardProxy", "Pending5"), KindAndSerial(onConsole.Single()));
                Assert.Same(offConsole.Single(), S.Proxy(Server.Networked(4)));
            }
            finally
            {
                ProcessUtil.SetHardwarePlatform(platform);
            }
        }

        // A physical card's GPIO is built once, under the mixer as I/O number = its connection
        // index: the GPI states the card sends reach the routed input, a routed output is sent to
        // the card, and clearing all GPOs sends it every line off. A card whose surface is not
        // networked gets no GPIO.
        [Fact]
        public void A_physical_cards_gpio_is_built_once_and_carries_states_both_ways()
        {
            S.ReportCards(("KVM8", (short)Server.Networked(8)), ("KVM9", (short)new SurfaceId(ConnectivityMode.Local, 9)));
            Assert.True(Server.Wait(() => S.Proxy(new SurfaceId(ConnectivityMode.Local, 9)) != null));
            var card = new EventAssignerControl("KvmCard8Gpio");
            var sentToCard = new List<GpioCollection>();
            var cardOutputs = new EventAssignerControl("KvmCard8Outputs");
            cardOutputs.DisplayChanged += (s, e) => { lock (sentToCard) sentToCard.Add(((GpioCollectionValueEventArgs)e).GpioCollection); };
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(card, "KvmCardInputsDriver", AssignerRegularity.OutputsBase, 8);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(cardOutputs, "KvmCardOutputsDriver", AssignerRegularity.OutputsBase, 8);
            int ioCount = GpiIoRegistry.Instance.Sources.AllRoutables.Length;

            S.Proxy(Server.Networked(8)).BuildAndRegisterGpiIO(S.Environment, S.Mixer);
            Assert.Throws<InvalidOperationException>(() => S.Proxy(Server.Networked(8)).BuildAndRegisterGpiIO(S.Environment, S.Mixer));
            S.Proxy(new SurfaceId(ConnectivityMode.Local, 9)).BuildAndRegisterGpiIO(S.Environment, S.Mixer);
            Assert.Equal(ioCount + 1, GpiIoRegistry.Instance.Sources.AllRoutables.Length);

            var slots = S.Mixer.Address;
            var input = GpiIoRegistry.Instance.Sources.GetByAddress(slots.CreateNested(1, IoStyle.System).CreateNested(8, IoStyle.Output));
            var output = (OutputDriverBase)GpiIoRegistry.Instance.Dests.GetByAddress(slots.CreateNested(2, IoStyle.System).CreateNested(8, IoStyle.Input));
            Assert.NotNull(NetManager.Instance.Domains.GetDomain(slots.CreateNested(2, IoStyle.System).CreateNested(8, IoStyle.Input)));

            card.Send(new GpioCollectionValueEventArgs(new GpioCollection(new List<Gpio> { new Gpio(2, Gpio.State.Set) })));
            Assert.True(Server.Wait(() => ((InputDriverBase)input).BoolStates[1]));
            output.SendGpioMessage(new GpoCollection(new Gpo(3, Gpo.State.On)));
            S.Manager.ClearAllGpos(null, EventArgs.Empty);
            Assert.True(Server.Wait(() => { lock (sentToCard) return sentToCard.Count >= 2; }));
            lock (sentToCard) Assert.Equal(new[] { "[3]", "[]" }, sentToCard.Select(c => "[" + string.Join(",", c.Numbers.Where(n => c.GetGpioState(n) == Gpio.State.Set)) + "]"));
        }

        // A KVM control sends the card the routing for the screen a source is called to, and puts
        // both screens back on the console's own pictures when that source (and it alone) is unplugged.
        [Fact]
        public void A_kvm_control_routes_a_called_source_and_drops_it_when_unplugged()
        {
            GC.KeepAlive(S);
            GC.KeepAlive(new KvmControlManager());
            var sent = new List<KvmFunctions>();
            var command = new EventAssignerControl("KvmCommandDisplay");
            command.DisplayChanged += (s, e) => { lock (sent) sent.Add(((EnumValueEventArgs<KvmFunctions>)e).EnumValue); };
            var both = new EventAssignerControl("ReturnToBothKey");
            var pc1Left = new EventAssignerControl("Pc1LeftKey");
            var connections = new EventAssignerControl("KvmConnections");
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(command, "KVM Command Function", AssignerRegularity.KvmSwitching, 1);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(both, "ReturnToBoth", AssignerRegularity.KvmSwitching, 1);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(pc1Left, "CallUserPc1ToLeft", AssignerRegularity.KvmSwitching, 1);
            PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(connections, "KVM Connection Function", AssignerRegularity.KvmSwitching, 1);

            both.Send(SwitchValueEventArgs.Press);
            pc1Left.Send(SwitchValueEventArgs.Press);
            Assert.True(Server.Wait(() => { lock (sent) return sent.LastOrDefault() == KvmFunctions.User1ToLeftAndOtherExtToRight; }));
            connections.Send(new EnumValueEventArgs<KvmDisplayConnections>(KvmDisplayConnections.Aux | KvmDisplayConnections.User2));
            Assert.True(Server.Wait(() => { lock (sent) return sent.LastOrDefault() == KvmFunctions.TwoInternalInputs1AtLeft2AtRight; }));
        }
    }
}
