// Written here: the network MIDI port that IpMidiManager creates and its drivers send through, which no file of the
// first commit holds. Written from those callers, over 128's UDP client (the ipMIDI multicast group).
using System.Diagnostics;
using PRIRORA.IpMidi.Drivers;
using PRIRORA.MidiUtilsLib;
using MidiMessage = PRIRORA.NetworkTypes.MidiLib.MidiMessage;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.IpMidi
{
    /// <summary>
    /// One ipMIDI port: MIDI bytes in UDP datagrams on port 21928 + number - 1 of the ipMIDI multicast group. What it
    /// receives is parsed into messages by its input driver (a MIDI source for routing) and handed to the MIDI
    /// interface installed for its mode; what is routed to its output driver, or sent by that interface, goes out.
    /// </summary>
    public class IpMidiPort : IMidiPort
    {
        /// <summary>The UDP port of ipMIDI port 1.</summary>
        public const int FirstUdpPort = 21928;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource("IpMidiPort");
        private readonly IInhibitsIpMidiPortMode portModeInhibitor;
        private readonly MidiHandler midiHandler;
        private readonly PriroraUdpClient udpClient;

        /// <summary>
        /// The port binds to the adapter of <paramref name="fallbackHostId"/>; with none (or none detected) it binds to
        /// any address.
        /// </summary>
        public IpMidiPort(int number, MidiPortMode portMode, NetAdapterId? fallbackHostId, IInhibitsIpMidiPortMode portModeInhibitor = null)
        {
            Number = number;
            PortMode = portMode;
            this.portModeInhibitor = portModeInhibitor;
            InputDriver = new IpMidiInputDriver(number);
            OutputDriver = new IpMidiOutputDriver(number, this);
            midiHandler = new MidiHandler(this);

            IHostNetworkInfoProvider adapter = fallbackHostId.HasValue ? Singleton<NetworkAdapters>.Instance.GetAdapterConfig(fallbackHostId.Value) : null;
            udpClient = new PriroraUdpClient(FirstUdpPort + number - 1, adapter, "IpMidi port " + number);
            udpClient.SetReceivedPacketHandler(OnPacketReceived);
            udpClient.ReceiveEnabled = true;
            udpClient.SendEnabled = true;
        }

        public int Number { get; }

        int IMidiPort.Index => Number;

        public MidiPortMode PortMode { get; private set; }

        public IpMidiInputDriver InputDriver { get; }

        public IpMidiOutputDriver OutputDriver { get; }

        /// <summary>
        /// Puts the port in <paramref name="newMode"/> with <paramref name="midiInterface"/> receiving its messages;
        /// false (and nothing changed) when the inhibitor forbids the mode.
        /// </summary>
        public bool TryConfigurePort(MidiPortMode newMode, IMidiInterface midiInterface)
        {
            if (portModeInhibitor != null && portModeInhibitor.PortModeIsInhibited(PortMode, newMode))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "TryConfigurePort: port {0} may not change from {1} to {2}", Number, PortMode, newMode);
                return false;
            }

            PortMode = newMode;
            midiHandler.InstallMidiInterface(midiInterface);
            return true;
        }

        public void TxMsg(byte[] data, int msDelayAfterSend = 0)
        {
            udpClient.SendData(data, msDelayAfterSend);
        }

        public void SendData(MidiMessage midiMessage)
        {
            TxMsg(midiMessage.Bytes);
        }

        private void OnPacketReceived(byte[] packet)
        {
            if (packet.Length == 0)
            {
                return;
            }

            InputDriver.ProcessMidiData(packet, packet.Length);
            midiHandler.RxSingleMessage(packet);
        }

        public override string ToString()
        {
            return string.Format("IpMidi port {0} (UDP {1}): mode {2}, interface {3}", Number, FirstUdpPort + Number - 1, PortMode,
                midiHandler.MidiInterfaceInstalled ? "installed" : "none");
        }
    }
}
