/*
 * Owns the numbered IpMidi ports and wires them into the MIDI and network registries.
 * CreateIpMidiPorts fills the port dictionary with ports 1 to 20 in mode None. It then hands off
 * to CreateIOCollection, which pairs each port's input and output drivers with network I/O built
 * for the IpMidi sub-host and registers them along with the resulting network domains. Lookups go
 * through GetIpMidiPort under LOCK. The constructor also adds an IpMidi command level whose
 * commands list, create, remove and send test bytes to ports in the same dictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.CmdInterp;
using PRIRORA.ConsoleIO;
using PRIRORA.IODevice;
using PRIRORA.IONet;
using PRIRORA.IONet.Domains;
using PRIRORA.MidiIO;
using PRIRORA.MidiUtilsLib;
using PRIRORA.MidiUtilsLib.Diagnostics;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.UtilsLib;
using PRIRORA.IpMidi.MidiTimecode;


namespace PRIRORA.IpMidi
{
    public class IpMidiManager : Singleton<IpMidiManager>
    {
        public IpMidiManager()
        {
            // Commands are registered on construction, so they exist before CreateIpMidiPorts
            // runs; until then Status prints nothing.
            RegisterIpMidiCmds();
        }

        public IInhibitsIpMidiPortMode MidiPortModeInhibitor { get; private set; }

        public IpMidiTimecodePort IpMidiTimecodePort
        {
            get { return ipMidiTimecodePort; }
        }

        public void CreateIpMidiPorts(IInhibitsIpMidiPortMode portModeInhibitor)
        {
            // Stored before the ports are built so every port created by this call shares the same
            // inhibitor.
            MidiPortModeInhibitor = portModeInhibitor;

            for (int i=1; i<=MAX_NUM_IP_MIDI_PORTS; i++)
            {
                // With the studio integration NIC option set, the fallback host is
                // StudioIntegration, otherwise Lan. Calling this method a second time makes
                // Dictionary.Add throw on the duplicate key 1.
                CreateIpMidiPort(number: i, portMode: MidiPortMode.None, fallbackHostId: Options.Options.HasStudioIntegrationNic ? NetAdapterId.StudioIntegration : NetAdapterId.Lan, portModeInhibitor: portModeInhibitor); 
            }

            // Must follow the loop, because CreateIOCollection asserts that the dictionary already
            // holds ports.
            CreateIOCollection();
        }

        public IpMidiPort GetIpMidiPort(int midiPortNumber)
        {
            lock (LOCK)
            {
                IpMidiPort foundIpMidiPort;

                // On a miss, TryGetValue leaves foundIpMidiPort null, so if the assertion returns,
                // the caller gets null.
                if (!port.TryGetValue(midiPortNumber, out foundIpMidiPort))
                {
                    PriroraAssert.Assert(false, "IpMidiManager.GetIpMidiPort no port stored for midiPortNumber " + midiPortNumber);
                }

                return foundIpMidiPort;
            }
        }

        private IpMidiPort CreateIpMidiPort(int number, MidiPortMode portMode)
        {
            // Only the command path reaches this overload, so this is the only range check on
            // user-entered port numbers.
            PriroraAssert.Assert((number >= 1) && (number <= MAX_NUM_IP_MIDI_PORTS));

            // Ports made here have no fallback host and no inhibitor, unlike those from
            // CreateIpMidiPorts.
            return CreateIpMidiPort(number: number, portMode: portMode, fallbackHostId: null);
        }

        private IpMidiPort CreateIpMidiPort(int number, MidiPortMode portMode, NetAdapterId? fallbackHostId, IInhibitsIpMidiPortMode portModeInhibitor = null)
        {
            lock (LOCK)
            {
                IpMidiPort newPort = new IpMidiPort(number: number, portMode: portMode, fallbackHostId: fallbackHostId, portModeInhibitor: portModeInhibitor);

                // Add throws on a number already present, so callers check ContainsKey first.
                port.Add(number, newPort); 

                return newPort;
            }
        }

        private void CreateIOCollection()
        {
            PriroraAssert.Assert((port != null) && (port.Any()));

            var subHost = SubHostLookup.Instance.GetSubHost(ConsoleIO.SubHostID.IpMidi);
            var inputOutputCollection = new DeviceIOCollection(subHost, new global::IpMidi.IpMidiIOBuilder());

            var deviceEnvironment = ConsoleIO.DeviceEnvironment.Instance;

            var midiIo = deviceEnvironment.Services.Get<MidiIO.MidiIoRegistry>();
            var domainsManager = deviceEnvironment.Services.Get<NetManager>().Domains;

            // Zip pairs ports in dictionary enumeration order with the collection's inputs and
            // stops at the shorter sequence, so surplus ports or inputs are left unregistered.
            port
                .Values
                .Zip(inputOutputCollection.Inputs, (p, netIo) => new { InputDriver = p.InputDriver, io = netIo })
                .ForEach(it => midiIo.Sources.Register(it.InputDriver, it.io.NetIO));

            // Outputs are paired the same way as inputs, so a port's input and output
            // registrations both depend on the same enumeration order.
            port
                .Values
                .Zip(inputOutputCollection.Outputs, (p, netIo) => new { OutputDriver = p.OutputDriver, io = netIo })
                .ForEach(it => midiIo.Dests.Register(it.OutputDriver, it.io.NetIO));

            // Domains are registered only after all sources and destinations are in the MIDI
            // registry.
            domainsManager.Register(inputOutputCollection.NetDomains.ToArray());
        }

        private void RegisterIpMidiCmds()
        {
            var ipMidiCmdLevel = new CmdLevel("IpMidi", "IpMidi diagnostics");

            ipMidiCmdLevel.AddCmd(new Cmd("Status", "Shows info IpMidi port", CmdStatus)); 
            ipMidiCmdLevel.AddCmd(new Cmd("MakePort", "Makes a new IpMidi port",
                                         CmdCreateMidiPort,
                                         new CmdInterp.MandatoryArgument("portNumber", "which port?")));
            ipMidiCmdLevel.AddCmd(new Cmd("RemovePort", "Removes a IpMidi port",
                                          CmdDestroypPort,
                                          new CmdInterp.MandatoryArgument("portNumber", "which port?")));
            ipMidiCmdLevel.AddCmd(new Cmd("SEND", "Send simple msg (note on/off) to port",
                                          CmdSendMsgToIpMidiPort, 
                                          new CmdInterp.MandatoryArgument("portNumber", "which port?"),
                                          new CmdInterp.MandatoryArgument("msgType", "1: noteon, 2: noteoff")));

            var recordingIncomingMidi = new RecordIncomingMidiBytesCommand();
            ipMidiCmdLevel.AddCmd(recordingIncomingMidi.Cmd);

            Interp.Instance.AddCmd(ipMidiCmdLevel);
        }

        private void CmdStatus()
        {
            lock (LOCK)
            {
                foreach (KeyValuePair<int, IpMidiPort> entry in port)
                {
                    // A null port value becomes an empty string in the concatenation, so the line
                    // reads "n => ".
                    Console.WriteLine(entry.Key + " => " + (entry.Value != null ? entry.Value.ToString() : null));
                }
            }
        }

        private void CmdCreateMidiPort(UserArgumentValues commandArgs)
        {
            int portNumber;
            commandArgs.GetInt32ValueForArgument("portNumber", out portNumber);

            // This check and the following create run without LOCK.
            if (port.ContainsKey(portNumber))
            {
                Console.WriteLine("Error: could not create IpMidi port {0}: port is already in use!", portNumber);
                return;
            }

            IpMidiPort pt = CreateIpMidiPort(number: portNumber, portMode: MidiPortMode.None);
            // The port is configured with mode None and a new ToyDawMidiInterface, independent of
            // the mode-inhibitor path used at startup.
            pt.TryConfigurePort(MidiPortMode.None, new ToyDawMidiInterface());
        }

        private void CmdDestroypPort(UserArgumentValues commandArgs)
        {
            int portNumber;
            commandArgs.GetInt32ValueForArgument("portNumber", out portNumber);

            if (!port.ContainsKey(portNumber))
            {
                Console.WriteLine("Error: could not remove IpMidi port {0}: port doesn't exist!", portNumber);
                return;
            }

            // Only the dictionary entry is removed; the registrations made in CreateIOCollection
            // are left in place.
            port.Remove(portNumber);
        }

        private void CmdSendMsgToIpMidiPort(UserArgumentValues commandArgs)
        {
            int portNumber;
            commandArgs.GetInt32ValueForArgument("portNumber", out portNumber);

            int msgType;
            commandArgs.GetInt32ValueForArgument("msgType", out msgType);

            if (!port.ContainsKey(portNumber))
            {
                Console.WriteLine("Error: could not send data to IpMidi port {0}: port does not exist!", portNumber);
                return;
            }

            byte[] msg = new byte[3];

            // msgType 1 gives status byte 0x80, msgType 2 gives 0x90, and any other value gives
            // 0xA0; for example, msgType 7 sends 0xA0 0x00 0x00.
            switch (msgType)
            {
                case 1:
                    msg[0] = 0x80;
                    break;
                case 2:
                    msg[0] = 0x90;
                    break;
                default:
                    msg[0] = 0xA0;
                    break;
            }
            // Both data bytes are zero, so every message carries key 0 and value 0.
            msg[1] = 0x00;
            msg[2] = 0x00;

            port[portNumber].TxMsg(msg, 0);
        }


        /// <summary>
        /// Sets the upper bound of the startup loop and of the range assertion, so ports are
        /// numbered 1 to 20.
        /// </summary>
        private const int MAX_NUM_IP_MIDI_PORTS = 20;
        private readonly object LOCK = new object();
        private readonly IpMidiTimecodePort ipMidiTimecodePort = new IpMidiTimecodePort();


        /// <summary>
        /// Keyed by port number. Entries are added at startup or by MakePort and removed by
        /// RemovePort.
        /// </summary>
        private readonly Dictionary<int, IpMidiPort> port = new Dictionary<int, IpMidiPort>();
    }
}
