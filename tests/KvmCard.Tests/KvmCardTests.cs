using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.KvmCard;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.GpioLib;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.UtilsLib;
using PRIRORA.ValdaRio;
using Xunit;

namespace KvmCard.Tests
{
    internal sealed class TestAssigner : LocalAssigner
    {
        public TestAssigner() : base(64, 64) { }
    }

    /// <summary>
    /// The KVM card's USB link in memory: frames sent are recorded, the card's answers to the
    /// connection handshake (hardware id, leaving firmware update mode) are given at once, and
    /// other frames wait until a test delivers them.
    /// </summary>
    internal sealed class CardLink : PriroraDeviceCommunication
    {
        private readonly Queue<byte> _rx = new Queue<byte>();
        private readonly List<byte[]> _sent = new List<byte[]>();
        private readonly ushort _hardwareId;
        private bool _open;

        public CardLink(string identifier, ushort hardwareId) { Identifier = identifier; _hardwareId = hardwareId; }

        public override string Identifier { get; }
        public override string Description => "PRIRORA D122 KVM";
        public override bool IsOpen => _open;
        public override bool OpenDevice() => _open = true;
        public override bool CloseDevice() { _open = false; return true; }
        public override bool SetBaudRate(uint baudRate) => true;
        public override bool GetNumRxBytes(out uint numRxBytes) { lock (_rx) numRxBytes = (uint)_rx.Count; return true; }
        public override bool GetNumTxBytes(out uint numTxBytes) { numTxBytes = 0; return true; }

        public override bool SendBuffer(byte[] buffer, uint numBytes, ref uint numBytesSent)
        {
            var frame = buffer.Take((int)numBytes).ToArray();
            lock (_sent) _sent.Add(frame);
            if (frame[1] == MessageCodes.USB_GET_IS_TILE) Deliver(Frame(frame[1], (byte)_hardwareId, (byte)(_hardwareId >> 8)));
            if (frame[1] == MessageCodes.USB_INIT_TILE) Deliver(Frame(frame[1]));
            numBytesSent = numBytes;
            return true;
        }

        public override bool ReadByteArray(byte[] readBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            lock (_rx)
            {
                numBytesRead = 0;
                while (numBytesRead < numBytesToRead && _rx.Count > 0) readBuffer[numBytesRead++] = _rx.Dequeue();
            }
            return true;
        }

        public void Deliver(byte[] frame) { lock (_rx) foreach (var b in frame) _rx.Enqueue(b); }

        /// <summary>Payloads of the frames sent with this code, from the given count of frames sent on.</summary>
        public List<byte[]> Sent(byte code, int from = 0)
        {
            lock (_sent) return _sent.Skip(from).Where(f => f[1] == code).Select(f => f.Skip(3).Take(f[2]).ToArray()).ToList();
        }

        public int SentCount { get { lock (_sent) return _sent.Count; } }

        public override string GetDebugString(string preamble) => preamble + Identifier;
        public override void ClearIOQueue() { }
        public override bool SetDataCharacteristics(LineControl defaultDeviceDataCharacteristics) => true;
        public override bool SetFlowControl(FlowControl defaultDeviceFlowControl) => true;
        public override bool SetTimeouts(uint defaultReadTimeoutMs, uint defaultWriteTimeoutMs) => true;
        public override bool SetLatencyTimer(byte defaultLatencyMs) => true;
        public override bool RegisterReceivedEvent(AutoResetEvent receivedDataEvent) => true;
        public override bool Purge() => true;

        /// <summary>Start code, code, length, payload, then the sum of code, length and payload.</summary>
        public static byte[] Frame(byte code, params byte[] payload)
        {
            var crc = (byte)(code + payload.Length + payload.Sum(b => b));
            return new byte[] { 0xFF, code, (byte)payload.Length }.Concat(payload).Concat(new[] { crc }).ToArray();
        }
    }

    internal sealed class CardDetector : IDetectsDevices
    {
        public volatile List<PriroraDeviceCommunication> Devices = new List<PriroraDeviceCommunication>();
        public string DetectionType => "KvmTest";
        public bool LibraryIsPresent() => true;
        public bool GetLibraryVersion(out string libraryVersion) { libraryVersion = "1"; return true; }
        public bool DetectDevices(out List<PriroraDeviceCommunication> devices) { devices = Devices.ToList(); return true; }
    }

    /// <summary>Where a server function stands: records what the surface's controls send it.</summary>
    internal sealed class ServerFunction : AssignerFunction
    {
        public readonly List<ValueEventArgs> Inputs = new List<ValueEventArgs>();

        public ServerFunction(string name, AssignerRegularity regularity, int regular) : base(name, regularity, regular, 0, DisplayAs.Text) { }

        protected override void Input(ValueEventArgs e) { lock (Inputs) Inputs.Add(e); }

        public T[] Got<T>() where T : ValueEventArgs { lock (Inputs) return Inputs.OfType<T>().ToArray(); }
    }

    /// <summary>
    /// A surface with its KVM card manager, assigned to stand-in server functions; the card "KVM1"
    /// (connected at surface &lt;Network 2&gt;) is detected on its link.
    /// </summary>
    internal sealed class Surface
    {
        public static readonly Lazy<Surface> Instance = new Lazy<Surface>(() => new Surface());

        public static readonly SurfaceId HostId = new SurfaceId(ConnectivityMode.Network, 2);
        private const AssignerRegularity FromClient = AssignerRegularity.KVM_Card_Command_Control_From_A_Client;

        public readonly ServerFunction CardInformation, ProxyInformation, Command, Connections, GpioInputs, GpioOutputs;
        public readonly List<int[]> Positions = new List<int[]>();
        public readonly CardDetector Detector = new CardDetector();
        public readonly CardLink Link = new CardLink("KVM1", 0xd1e2);
        public readonly KvmCardManager Manager;

        private Surface()
        {
            GC.KeepAlive(new TestAssigner());
            CardInformation = new ServerFunction("Kvm Card Information", AssignerRegularity.KvmCardInformation, 0);
            ProxyInformation = new ServerFunction("Kvm Card Proxy Information", AssignerRegularity.KvmCardInformation, 0);
            Command = new ServerFunction("KVM Command Function", FromClient, 1);
            Connections = new ServerFunction("KVM Connection Function", FromClient, 1);
            GpioInputs = new ServerFunction("KvmCardInputsDriver", AssignerRegularity.OutputsBase, 2);
            GpioOutputs = new ServerFunction("KvmCardOutputsDriver", AssignerRegularity.OutputsBase, 2);
            GC.KeepAlive(new AppNetworkModeSettingsViewer(AssignerFunctionLocation.Local));
            // The surface id becomes known after the manager starts (the stand-in server functions are
            // local, so an id known earlier would have the information control answer inside the
            // manager's own constructor).
            Manager = Singleton<KvmCardManager>.Instance;
            NetworkConnectionManager.Instance.SetConnectivityMode(HostId.ConnectivityMode);
            NetworkConnectionManager.Instance.SetConnectionIndex(HostId.ConnectionIndex);
            for (int i = 0; i < 2; i++)
            {
                int position = i;
                var display = new EventAssignerControl("Position" + i);
                display.DisplayChanged += (s, e) => { lock (Positions) Positions.Add(new[] { position }.Concat(((IntListValueEventArgs)e).IntListValue).ToArray()); };
                PRIRORA.AssignerLib.Assigner.TheAssigner.AssignByName(display, "KVM Screen Position", AssignerRegularity.KVM_Screen_Position, i, 0, AssignerFunctionLocation.Local);
            }

            Detector.Devices = new List<PriroraDeviceCommunication> { Link };
            PriroraDeviceDetector.RegisterDeviceDetector(Detector);
            Manager.BeginCardDetection();
            PriroraDeviceDetector.StartDetection();
            Assert.True(Wait(() => Link.Sent((byte)124).Count > 0), "the card was not connected");
        }

        public static bool Wait(Func<bool> condition)
        {
            for (int i = 0; i < 1000; i++)
            {
                if (condition()) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        public static void Type(string line)
        {
            Console.SetIn(new StringReader(line));
            Interp.Instance.CmdInterpLoop(null, null);
        }
    }

    /// <summary>
    /// Card message codes (KvmCardMessageCodes): 121 KVM states, 122 GPI states, 123 display
    /// position, 124 set KVM function, 125 set GPO.
    /// </summary>
    public class KvmCardTests
    {
        private static Surface S => Surface.Instance.Value;

        [Fact]
        public void The_surface_tells_the_server_it_has_no_card_then_the_detected_card_with_its_surface()
        {
            var lists = S.CardInformation.Got<KvmCardListValueEventArgs>();

            Assert.Empty(lists.First().KvmCardList);
            var card = lists.Last().KvmCardList.Single();
            Assert.Equal(("KVM1", (short)Surface.HostId), (card.Serial, card.HostSurfaceId));
            Assert.Equal("KVM1", S.Manager.GetKvmCard().Serial);
        }

        [Fact]
        public void A_kvm_function_from_the_server_is_sent_to_the_card()
        {
            int mark = S.Link.SentCount;

            S.Command.SendToDisplays(new EnumValueEventArgs<KvmFunctions>((KvmFunctions)6));

            Assert.True(Surface.Wait(() => S.Link.Sent(124, mark).Any(p => p.SequenceEqual(new byte[] { 6, 0 }))));
        }

        [Fact]
        public void Console_kvm_bits_pack_with_add0_lowest_and_a_function_above_15_is_refused()
        {
            int mark = S.Link.SentCount;

            Surface.Type("KVMcard KVM 1 1 0 1\nKVMcard KVMFunction 16\nKVMcard KVMFunction 15\n");

            Assert.True(Surface.Wait(() => S.Link.Sent(124, mark).Count >= 2));
            Thread.Sleep(300);
            Assert.Equal(new[] { 11, 15 }, S.Link.Sent(124, mark).Select(p => (int)BitConverter.ToUInt16(p, 0)));
        }

        [Fact]
        public void A_device_that_does_not_report_the_kvm_hardware_id_is_not_taken_on()
        {
            var other = new CardLink("KVM2", 0x1234);
            S.Detector.Devices = new List<PriroraDeviceCommunication> { S.Link, other };
            try
            {
                Assert.True(Surface.Wait(() => other.Sent(MessageCodes.USB_GET_IS_TILE).Count >= 2));
                Assert.Empty(other.Sent(MessageCodes.USB_INIT_TILE));
                Assert.Equal("KVM1", S.Manager.GetKvmCard().Serial);
            }
            finally
            {
                S.Detector.Devices = new List<PriroraDeviceCommunication> { S.Link };
            }
        }

        [Fact]
        public void Card_reports_give_the_server_its_connected_inputs_and_the_decoded_screen_positions()
        {
            S.Link.Deliver(CardLink.Frame(121, 0x0A, 0x01, 3, 0));
            S.Link.Deliver(CardLink.Frame(123, 0xE3, 0x10));

            Assert.True(Surface.Wait(() => S.Connections.Got<EnumValueEventArgs<KvmDisplayConnections>>().Any()));
            Assert.Equal(KvmDisplayConnections.User1 | KvmDisplayConnections.Aux, S.Connections.Got<EnumValueEventArgs<KvmDisplayConnections>>().Last().EnumValue);
            Assert.True(Surface.Wait(() => { lock (S.Positions) return S.Positions.Count >= 2; }));
            lock (S.Positions) Assert.Equal(new[] { new[] { 0, 2, 3 }, new[] { 1, 1, 0 } }, S.Positions.Skip(S.Positions.Count - 2));
        }

        [Fact]
        public void Only_a_usb_receive_error_makes_the_card_replay_the_last_kvm_function()
        {
            S.Manager.SetKvmFunction((KvmFunctions)9);
            Assert.True(Surface.Wait(() => S.Link.Sent(124).Last().SequenceEqual(new byte[] { 9, 0 })));
            int mark = S.Link.SentCount;

            S.Link.Deliver(CardLink.Frame(MessageCodes.USB_PRINT_ERROR_CODE, 0x94, 0x01));
            S.Link.Deliver(CardLink.Frame(MessageCodes.USB_PRINT_ERROR_CODE, 0x9D, 0x01));

            Assert.True(Surface.Wait(() => S.Link.Sent(124, mark).Any()));
            Thread.Sleep(300);
            Assert.Equal(new byte[] { 9, 0 }, S.Link.Sent(124, mark).Single());
        }

        [Fact]
        public void A_proxy_list_naming_the_card_joins_its_gpio_to_the_host_surface_both_ways()
        {
            S.ProxyInformation.SendToDisplays(new KvmCardProxyListValueEventArgs
            {
                KvmCardList = new List<KvmCardProxyValueEventArgs>
                {
                    new KvmCardProxyValueEventArgs("OTHER", (short)new SurfaceId(ConnectivityMode.Network, 3)),
                    new KvmCardProxyValueEventArgs("KVM1", (short)Surface.HostId),
                }
            });
            int mark = S.Link.SentCount;

            S.Link.Deliver(CardLink.Frame(122, 1, 0, 0x05, 0));
            S.GpioOutputs.SendToDisplays(new GpioCollectionValueEventArgs(new GpioCollection(new List<Gpio> { new Gpio(2, Gpio.State.Set), new Gpio(17, Gpio.State.Set) })));

            Assert.True(Surface.Wait(() => S.GpioInputs.Got<GpioCollectionValueEventArgs>().Any()));
            var inputs = S.GpioInputs.Got<GpioCollectionValueEventArgs>().Last().GpioCollection;
            Assert.Equal(new[] { 17, 19 }, inputs.Numbers.Where(n => inputs.GetGpioState(n) == Gpio.State.Set));
            Assert.Equal(Enumerable.Range(17, 16), inputs.Numbers);
            Assert.True(Surface.Wait(() => S.Link.Sent(125, mark).Count >= 2));
            Assert.Equal(new[] { new byte[] { 0, 0, 2, 0 }, new byte[] { 1, 0, 1, 0 } }, S.Link.Sent(125, mark));
        }
    }
}
