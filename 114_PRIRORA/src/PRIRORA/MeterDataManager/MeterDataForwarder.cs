/*
 * Receives raw meter data packets from UDP sources and forwards each accepted packet over UDP to a
 * changing set of destination endpoints. Each source gets one UdpMeterDataReceiver, and each
 * destination is a UdpMeterDataSender keyed by its "address:port" string. The endpoint-services
 * manager swaps the DSP/DAW receivers and the MDM receiver on and off, and it replaces the
 * destination set as a whole. Console commands edit the destination set one endpoint at a time.
 * Every change to the destinations rebuilds a list snapshot under _forwardersLock, and all senders
 * iterate that snapshot while holding the same lock. For the two DSP sources, only one active
 * source is forwarded at a time, with fail-over after 200 ms of silence. Debug commands can start
 * background threads that send fake DSP or DAW packets to the same destinations.
 */
using System;
using MeterDataManager;
using MeterDataServices;
using PRIRORA;
using PRIRORA.CmdInterp;
using PRIRORA.MeterDataManager;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System.Threading;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace PRIRORA.MeterDataManager
{
    public class MeterDataForwarder
    {
        /// <summary>
        /// Guards _forwarders and the swap of _forwardersCopy; senders hold it for the whole send,
        /// so closing or removing a sender can never overlap a send to it.
        /// </summary>
        private readonly object _forwardersLock = new object();
        /// <summary>
        /// Keyed by the endpoint string exactly as given, so two spellings of the same address and
        /// port become two separate senders.
        /// </summary>
        private readonly Dictionary<String, UdpMeterDataSender> _forwarders = new Dictionary<String, UdpMeterDataSender>();
        private readonly MeterDataEndpointServicesManager _meterDataEndpointMgr;
        /// <summary>
        /// Rebuilt as a new list after every add, remove or clear rather than edited in place;
        /// every send path iterates this snapshot.
        /// </summary>
        private List<UdpMeterDataSender> _forwardersCopy = new List<UdpMeterDataSender>();
        /// <summary>
        /// Counts only packets forwarded by ProcessIncomingMeterData (test and fake packets are not
        /// counted); shown by the RECIDX and Show commands.
        /// </summary>
        private uint _dataPacketIndicator = 0;
        /// <summary>
        /// Environment.TickCount value when a DSP packet was last forwarded; 0 until the first one,
        /// which the Show output reports as "Never".
        /// </summary>
        private int _lastPacketSenderChange;
        /// <summary>
        /// DSP source whose packets are currently forwarded; it starts as the enum's default value
        /// until a switch happens in ProcessIncomingMeterData.
        /// </summary>
        private ForwardedMeterSource _activeSender;
        /// <summary>
        /// One receiver per source, filled only in the constructor; sources not enabled by Options
        /// have no entry, so lookups for them fail.
        /// </summary>
        private readonly Dictionary<ForwardedMeterSource, UdpMeterDataReceiver> _receivers = new Dictionary<ForwardedMeterSource, UdpMeterDataReceiver>();
        private readonly static SeverityTraceSource _severityTraceSource = new SeverityTraceSource("MeterDataForwarder", SourceLevels.Information);

        // Fake data generation stuff:
        bool _alternateFakeData;
        bool _alternateFakeDawData;
        /// <summary>
        /// The two generate flags are also the loop conditions of the fake-data threads: the thread
        /// sets its flag true when it starts, and the toggle command sets it false to end the loop.
        /// </summary>
        bool _generateFakeDspMeterData;
        bool _generateFakeDawMeterData;

        /// <summary>
        /// A DSP packet from the non-active source is dropped unless the active source has been
        /// silent for longer than this.
        /// </summary>
        private const int _recentDspDataThreshold = 200; // in milliseconds
        #region Constructor etc
        /// <summary>
        /// Receivers must exist before ReceiveAddressesUpdate runs, because it only sets flags on
        /// receivers already in _receivers.
        /// </summary>
        public MeterDataForwarder()
        {
            _meterDataEndpointMgr = PRIRORA.UtilsLib.Singleton<MeterDataEndpointServicesManager>.Instance;
            _meterDataEndpointMgr.MeterDataEndpointsChanged += MeterDataEndpointsChangedHandler;
            _meterDataEndpointMgr.ConfigurationChanged += LocalMeterDataEndpointPortReadyHandler;
            MakeReceiver(ForwardedMeterSource.MeterDataManager);
            MakeReceiver(ForwardedMeterSource.DspPrimary);
            if (Options.Options.SupportsRedundantNetworksForDsp)
            {
                MakeReceiver(ForwardedMeterSource.DspSecondary);
            }
            if (Options.Options.HasDawControl)
            {
                MakeReceiver(ForwardedMeterSource.DawControl);
            }
            ReceiveAddressesUpdate(); // In case ConfigurationChanged has already fired, eg LCCsims.

            RegisterCommands();
        }

        /// <summary>
        /// Raised on the manager's ConfigurationChanged event; re-evaluates which receivers should
        /// take data.
        /// </summary>
        void LocalMeterDataEndpointPortReadyHandler(object sender, EventArgs e)
        {
            ReceiveAddressesUpdate();
        }

        /// <summary>
        /// Enable the DSP and DAW receivers when the local meter data endpoint is active, otherwise enable the MDM receiver.
        /// </summary>
        private void ReceiveAddressesUpdate()
        {
            // The two groups are exclusive: with the raw service open, the DSP and DAW receivers
            // take data and the MDM receiver does not, and the reverse when it is closed. Sources
            // without a receiver are skipped by TryGetValue.
            bool localEndpointActive = PRIRORA.UtilsLib.Singleton<MeterDataEndpointServicesManager>.Instance.RawMeterDataServiceOpen;
            UdpMeterDataReceiver receiver;

            if (_receivers.TryGetValue(ForwardedMeterSource.DawControl, out receiver))
            {
                receiver.ShouldReceiveMeterData = localEndpointActive;
            }
            if (_receivers.TryGetValue(ForwardedMeterSource.DspPrimary, out receiver))
            {
                receiver.ShouldReceiveMeterData = localEndpointActive;
            }
            if (_receivers.TryGetValue(ForwardedMeterSource.DspSecondary, out receiver))
            {
                receiver.ShouldReceiveMeterData = localEndpointActive;
            }
            if (_receivers.TryGetValue(ForwardedMeterSource.MeterDataManager, out receiver))
            {
                receiver.ShouldReceiveMeterData = !localEndpointActive;
            }
        }

        /// <summary>
        /// Replaces any receiver already stored for the same source; the receiver is given this
        /// forwarder.
        /// </summary>
        internal void MakeReceiver(ForwardedMeterSource forwardedMeterSource)
        {
            lock (_receivers)
            {
                _receivers[forwardedMeterSource] = new UdpMeterDataReceiver(forwardedMeterSource, this);
            }
        }
        #endregion

        #region MDM to Native conversion
        // mainly for MDM which has an interface that specifies the enum ForwardedMeterSource. 
        public void SetNewMeterSourceIpAddress(ForwardedMeterSource forwardedMeterSource, string remoteSenderIpAddress)
        {
            _severityTraceSource.TraceEvent(TraceEventType.Information, 0, $"Attempting to set IP address of meter source {forwardedMeterSource} to {remoteSenderIpAddress}");
            UdpMeterDataReceiver receiver;

            // An unknown source (for example DspSecondary when redundant networks are not
            // supported) is logged and ignored.
            if (!_receivers.TryGetValue(forwardedMeterSource, out receiver))
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "SetNewMeterSourceIpAddress given unsupported meter source {0}.", forwardedMeterSource);
                return;
            }

            IPAddress address;

            // An unparseable string, such as "abc" or an empty one, is not rejected: the
            // receiver's sender address becomes IPAddress.None instead.
            if (!IPAddress.TryParse(remoteSenderIpAddress, out address))
            {
                address = IPAddress.None;
            }
            receiver.SetSenderAddress(address);
        }


        /// <summary>
        /// Passes the address straight to the receiver without parsing, so callers can set
        /// IPAddress.None directly.
        /// </summary>
        public void SetNewMeterSourceIpAddress(ForwardedMeterSource forwardedMeterSource, IPAddress remoteSenderIpAddress)
        {
            _severityTraceSource.TraceEvent(TraceEventType.Information, 0, $"Attempting to set IP address of meter source {forwardedMeterSource} to {remoteSenderIpAddress.ToString()}");
            UdpMeterDataReceiver receiver;

            if (!_receivers.TryGetValue(forwardedMeterSource, out receiver))
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "SetNewMeterSourceIpAddress given unsupported meter source {0}.", forwardedMeterSource);
                return;
            }
            receiver.SetSenderAddress(remoteSenderIpAddress);
        }
        #endregion

        #region MeterDataEndpointsChangedHandler and Interface to SetNewForwardEndPointList

        /// <summary>
        /// Raised by the endpoint-services manager; the event's set replaces the whole destination
        /// list.
        /// </summary>
        void MeterDataEndpointsChangedHandler(object sender, MeterDataEndpointsChangedEventArgs e)
        {
            SetNewForwardEndPointList(e.MeterDataEndpoints);
        }

        /// <summary>
        /// Allow user to set a list of forward endpoints.
        /// </summary>
        /// <param name="newEndPoints">An list of strings, each in the form <IP Address>:<port number>, e.g. "192.168.19.122:9898".</param>
        public void SetNewForwardEndPointList(HashSet<String> newEndPoints)
        {
            _severityTraceSource.TraceEvent(TraceEventType.Information, 0, "MeterDataForwarder.SetNewForwardEndpointList called with EndPoint(s): {0}.", newEndPoints == null ? "null" : newEndPoints.AsString(false, true));

            // A null set is treated as empty, which removes and closes every current destination.
            HashSet<String> newEndPointList = newEndPoints ?? new HashSet<string>();
            // Monitor locks are re-entrant, so the nested locks taken by AddForwardEndpoint and
            // RemoveForwardEndpoint on this thread do not block here.
            lock (_forwardersLock)
            {
                // Copy existing endpoints, so we can remove them if not in new list without modifying collection we're iterating over.
                try
                {
                    HashSet<String> existingEndPoints = _forwarders.Keys.ToHashSet<String>();
                    // Adds run before removals, and adding an existing key does nothing. For
                    // example, with existing {A,B} and new {B,C}, C is added, B is left as it is,
                    // and A is closed and removed. An exception part-way is logged, and the
                    // earlier changes stay in place.
                    foreach (String str in newEndPointList)
                    {
                        AddForwardEndpoint(str);
                    }
                    foreach (String str in existingEndPoints)
                    {
                        if (!newEndPointList.Contains(str))
                        {
                            RemoveForwardEndpoint(str);
                        }
                    }
                }
                catch (Exception e)
                {
                    _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Exception when adding new endpoint list: {0}", e);
                }
            }
        }
        #endregion

        #region MDF Forwarding Destination Endpoint List Processing

        /// <summary>
        /// Split a forward endpoint string into address string and port.
        /// </summary>
        /// <param name="endpoint">In the form "<IP Address>:<Port>", e.g "192.168.19.122:9898".</param>
        /// <param name="destAddress">Returned value of the address string (if valid).</param>
        /// <param name="destPort">Return value of port string.</param>
        /// <returns>True if endpoint parses correctly, false otherwise (destAddrStr equals "" and destPort equals -1).</returns>
        private bool ParseForwardEndpoint(string endpoint, out string destAddress, out int destPort)
        {
            int i;
            bool error = false;

            i = endpoint.LastIndexOf(':');
            if (i == -1)
            {
                destAddress = String.Empty;
                destPort = -1;
                error = true;
            }
            else
            {
                destAddress = endpoint.Substring(0, i);
                try
                {
                    destPort = Convert.ToInt32(endpoint.Substring(i + 1));
                }
                catch (Exception)
                {
                    destPort = -1;
                    error = true;
                }
            }
            return !error;
        }

        /// <summary>
        /// Add a new endpoint to the forwarding destinations.  If the endpoint already exists then this function has no effect.
        /// </summary>
        /// <param name="endpoint">In the form "<IP Address>:<Port>", e.g "192.168.19.122:9898".</param>
        private void AddForwardEndpoint(String endpoint)
        {
            String destAddrStr;
            int destPort;

            // Parsing runs outside the lock; a string that fails to parse is logged and never
            // reaches _forwarders.
            if (!ParseForwardEndpoint(endpoint, out destAddrStr, out destPort))
            {
                _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add endpoint \"{0}\" as it's not a valid endpoint string.", endpoint);
                return;
            }
            lock(_forwardersLock)
            {
                try
                {
                    // A duplicate endpoint string is a no-op. If the UdpMeterDataSender
                    // constructor throws, nothing is added, and the exception is logged.
                    if (!_forwarders.ContainsKey(endpoint))
                    {
                        _forwarders.Add(endpoint, new UdpMeterDataSender(destAddrStr, destPort));
                        _forwardersCopy = _forwarders.Values.ToList<UdpMeterDataSender>();
                    }
                }
                catch (Exception e)
                {
                    _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot add endpoint \"{0}\" (address \"{1}\", port {2}), exception '{3}'", endpoint, destAddrStr, destPort, e);
                }
            }
        }

        /// <summary>
        /// Remove an endpoint to the forwarding destinations.  If the endpoint doesn't exist then this function has no effect.
        /// </summary>
        /// <param name="endpoint">In the form "<IP Address>:<Port>", e.g "192.168.19.122:9898".</param>
        private void RemoveForwardEndpoint(String endpoint)
        {
            lock(_forwardersLock)
            {
                try
                {
                    if (_forwarders.ContainsKey(endpoint))
                    {
                        // The socket is closed before the entry is removed; unknown endpoints are
                        // ignored.
                        _forwarders[endpoint].Close();
                        _forwarders.Remove(endpoint);
                        _forwardersCopy = _forwarders.Values.ToList<UdpMeterDataSender>();
                    }
                }
                catch (Exception e)
                {
                    _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Cannot remove EndPoint \"{0}\", exception '{1}'", endpoint, e);
                }
            }
        }

        /// <summary>
        /// Used by the CLR command; it closes every sender, then leaves both the dictionary and the
        /// snapshot empty.
        /// </summary>
        private void RemoveAllForwardEndpoints()
        {
            _severityTraceSource.TraceEvent(TraceEventType.Verbose, 0, "ClearAllForwardAddresses called");
            lock (_forwardersLock)
            {
                try
                {
                    foreach(KeyValuePair<String, UdpMeterDataSender> s in _forwarders)
                    {
                        s.Value.Close();
                    }
                    _forwarders.Clear();
                    _forwardersCopy = _forwarders.Values.ToList<UdpMeterDataSender>();
                }
                catch (Exception e)
                {
                    _severityTraceSource.TraceEvent(TraceEventType.Error, 0, "Exception when clearing forwarders: {0}", e);
                }
            }
        }
        #endregion

        #region Processing received meter data
        // Called by the class whenever we receive a packet of raw meter data.
        // IMPORTANT: must only be called by one thread at a time!
        public void ProcessIncomingMeterData(ForwardedMeterSource forwardedMeterSource, byte[] recData)
        {
            // The flag below decides whether this packet is forwarded; non-DSP sources are always
            // forwarded.
            GenericForward gf = new GenericForward();
            gf.Data = recData;
            int now = Environment.TickCount;
            bool activeServiceChage = false;

            // Only DSP services are capabale of being redundant.  MDM and DAW just use the active packet (at the moment, anyway ;-)
            bool isDspMeterDataService = 
                forwardedMeterSource == ForwardedMeterSource.DspPrimary || 
                forwardedMeterSource == ForwardedMeterSource.DspSecondary;

            if (isDspMeterDataService)
            {
                // A packet from the current active DSP source is always forwarded and refreshes
                // the fail-over timer below.
                if (forwardedMeterSource == _activeSender)
                {
                    activeServiceChage = true; // Same source as before, of course it's the active source.
                }
                else
                {
                    // Example: active DspPrimary was last forwarded at tick 10000. A DspSecondary
                    // packet at 10150 gives 150, which is not over 200, so it is dropped. One at
                    // 10250 gives 250, so DspSecondary becomes active and is forwarded. At
                    // start-up _lastPacketSenderChange is 0, so the first such packet normally
                    // takes over.
                    int timeSinceLastTransmissionFromActiveSource = now - _lastPacketSenderChange;
                    // The subtraction is ordinary unchecked int arithmetic, so it stays correct
                    // across the TickCount wrap; a negative result is treated as stale.
                    if (timeSinceLastTransmissionFromActiveSource > _recentDspDataThreshold || timeSinceLastTransmissionFromActiveSource < 0)
                    {
                        // 1. Change of source - we haven't received from active source for a certain period, so treat this as the new active service.
                        // 2. Time can go backwards because we're comparing times on the same PC, so no clock issues.
                        activeServiceChage = true;
                        _activeSender = forwardedMeterSource;
                    }
                }
            }
            else
            {
                activeServiceChage = true; // Non-DSP services don't have fall-back inputs.
            }

            if (activeServiceChage)
            {
                // The lock is held while sending to every destination, so endpoint changes wait
                // until this packet has gone to all of them.
                lock (_forwardersLock)
                {
                    // Forward the packet to all forwarding destinations.
                    _dataPacketIndicator++;
                    _forwardersCopy.ForEach(gf.Forward);
                }
                // Remember when we updated the active sender, so we know when we go into the fail-over state.
                if (isDspMeterDataService)
                {
                    // Only forwarded DSP packets refresh this, so the timer measures silence of
                    // the active source alone.
                    _lastPacketSenderChange = now;
                }
            }
        }
        #endregion

        #region CmdInterp interface

        /// <summary>
        /// Builds the "FORWarder" command level with its subcommands and adds it to the shared
        /// command interpreter.
        /// </summary>
        private void RegisterCommands()
        {
            CmdLevel fwd = new CmdLevel("FORWarder", "Data forwarder diagnostics");
            fwd.AddCmd(new Cmd("ADD", "Add UDP endpoint to send list", AddHandler, new MandatoryArgument("Endpoint", "UDP EndPoint")));
            fwd.AddCmd(new Cmd("REM", "Remove UDP endpoint from send list", RemoveHandler, new MandatoryArgument("Endpoint", "UDP EndPoint")));
            fwd.AddCmd(new Cmd("CLR", "Clear all UDP endpoints from list", ClearHandler));
            fwd.AddCmd(new Cmd("FOrwaders", "Show UDP forwarders", ShowForwardersHandler));
            fwd.AddCmd(new Cmd("SOCK", "Show UDP forwarders' socket states", ShowSocketsHandler));
            fwd.AddCmd(new Cmd("SENDER", "Show IP Address(es) of sender whose meter data is being forwarded", ShowMeterSource));
            fwd.AddCmd(new Cmd("TEST", "Send some test packets", TestHandler));
            fwd.AddCmd(new Cmd("RECIDX", "Show the current receive packet index", ShowRecIndexHandler));
            fwd.AddCmd(new Cmd("FAKEDSP", "Generate fake DSP meter values (toggle)", FakeDspHandler));
            fwd.AddCmd(new Cmd("FAKEDSPOVerLoad", "Overload the generated fake DSP meter values (toggle)", FakeDspOverloadHandler));
            fwd.AddCmd(new Cmd("FAKEDAW", "Generate fake Daw meter values (toggle)", FakeDawHandler));
            fwd.AddCmd(new Cmd("FAKEDAWOVerLoad", "Overload the generated fake Daw meter values (toggle)", FakeDawOverloadHandler));
            fwd.AddCmd(new Cmd("Show", "Show all information about the MeterDataForwader on the terminal.", ShowHandler));
            PRIRORA.UtilsLib.Singleton<CmdInterp.Interp>.Instance.AddCmd(fwd);
        }

        private void ShowHandler()
        {
            Console.WriteLine("Meter data forwarder:");
            ShowMeterDataForwarder("  ");
        }

        /// <summary>
        /// The argument goes through the same parsing as endpoint lists; if the argument is
        /// missing, nothing happens.
        /// </summary>
        private void AddHandler(UserArgumentValues args)
        {
            String address;

            if (args.GetValueForArgument("Endpoint", out address))
            {
                AddForwardEndpoint(address);
            }
        }

        private void RemoveHandler(UserArgumentValues args)
        {
            String address;
            if (args.GetValueForArgument("Endpoint", out address))
            {
                RemoveForwardEndpoint(address);
            }
        }

        private void ClearHandler()
        {
            RemoveAllForwardEndpoints();
        }

        /// <summary>
        /// Lists destination keys under the lock so the dictionary cannot change during
        /// enumeration.
        /// </summary>
        private void ShowForwardersHandler()
        {
            lock(_forwardersLock)
            {
                Console.WriteLine("EndPoints={0}", _forwarders.Count);
                foreach (String s in _forwarders.Keys)
                {
                    Console.WriteLine("Forwarder: \"{0}\"", s);
                }
            }
        }

        private void ShowSocketsHandler()
        {
            lock(_forwardersLock)
            {
                foreach (KeyValuePair<String, UdpMeterDataSender> s in _forwarders)
                {
                    Console.WriteLine("Forwarder: \"{0}\": ", s.Key);
                    s.Value.ShowConnection();
                }
            }
        }

        /// <summary>
        /// DSP sources are labelled "in use" or "fallback" by comparing them with _activeSender;
        /// every other source is labelled "only source".
        /// </summary>
        private void ShowMeterSource()
        {
            Console.WriteLine("Configured to listen to incoming meter data from:");
            foreach (KeyValuePair<ForwardedMeterSource, UdpMeterDataReceiver> kp in _receivers)
            {
                Console.WriteLine("  {0}: \"{1}\" ({2})",
                    kp.Key,
                    kp.Value.SenderAddress == null ? "NULL!" : kp.Value.SenderAddress.ToString(),
                    kp.Key == ForwardedMeterSource.DspPrimary || kp.Key == ForwardedMeterSource.DspSecondary ? (kp.Key == _activeSender ? "in use" : "fallback") : "only source");
            }
        }

        /// <summary>
        /// Sends four zero bytes to every destination directly, bypassing the active-source check
        /// and the packet counter.
        /// </summary>
        private void TestHandler()
        {
            GenericForward gf = new GenericForward();
            Console.WriteLine("Sending a 4 byte packet of zeros...");
            gf.Data = BitConverter.GetBytes((Int32)0);
            lock (_forwardersLock)
            {
                _forwardersCopy.ForEach(gf.Forward);
            }
        }

        /// <summary>
        /// Toggle: when not running, it starts a background thread, and the thread sets the flag
        /// itself. Otherwise it clears the flag, and the loop exits at its next check.
        /// </summary>
        private void FakeDspHandler()
        {
            if (!_generateFakeDspMeterData)
            {
                Thread t = new Thread(GenerateFakeDspData);
                t.Name = "Fake DSP Meter Values";
                t.IsBackground = true;
                ThreadManager.Add(t);
                t.Start();
            }
            else
            {
                _generateFakeDspMeterData = false;
            }
        }

        /// <summary>
        /// Only flips the flag; a running generator picks up the change on its next packet.
        /// </summary>
        private void FakeDspOverloadHandler()
        {
            _alternateFakeData = !_alternateFakeData;
        }
        
        private void FakeDawHandler()
        {
            if (!_generateFakeDawMeterData)
            {
                Thread t = new Thread(GenerateFakeDawData);
                t.Name = "Fake DAW Meter Values";
                t.IsBackground = true;
                ThreadManager.Add(t);
                t.Start();
            }
            else
            {
                _generateFakeDawMeterData = false;
            }
        }

        private void FakeDawOverloadHandler()
        {
            _alternateFakeDawData = !_alternateFakeDawData;
        }

        /// <summary>
        /// DAW packet layout: a 20-byte header (int 2, sequence count, two zero ints, 319 at offset
        /// 16), then 320 three-byte records from offset 20. Each record holds two random bytes in
        /// 0–11 and an overload byte of 0 or 1. That uses 980 of the 1300 bytes; the rest stay
        /// zero.
        /// </summary>
        private void GenerateFakeDawData()
        {
            PRIRORA.UtilsLib.ThreadManager.Add((string)null);
            _generateFakeDawMeterData = true;
            Random r = new Random();
            int PacketIndicator = 2;
            int PacketSeqCount = 0;
            while (_generateFakeDawMeterData)
            {
                GenericForward gf = new GenericForward();
                gf.Data = new byte[1300];

                // BitConverter writes in the machine's byte order.
                Buffer.BlockCopy(BitConverter.GetBytes(PacketIndicator), 0, gf.Data, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(PacketSeqCount), 0, gf.Data, 4, 4);
                Buffer.BlockCopy(BitConverter.GetBytes((Int32)0), 0, gf.Data, 8, 4); // Unused
                Buffer.BlockCopy(BitConverter.GetBytes((Int32)0), 0, gf.Data, 12, 4); // Unused
                int redundibilityIndex = 319;
                Buffer.BlockCopy(BitConverter.GetBytes(redundibilityIndex), 0, gf.Data, 16, 4);

                for (int i = 0; i < 320; i++)
                {
                    byte originalController = (byte)r.Next(0, 12);
                    byte destinationController = (byte)r.Next(0, 12);
                    byte overLoad = 0;
                    if (_alternateFakeDawData)
                    {
                        overLoad = 1;
                    }
                    Buffer.BlockCopy(new byte[] { originalController, destinationController, overLoad }, 0, gf.Data, i * 3 + 20, 3);
                }
                lock (_forwardersLock)
                {
                    _forwardersCopy.ForEach(gf.Forward);
                }
                PacketSeqCount++;
                // The count is reset after every packet, so the sequence field is always 0 and
                // each packet is followed by a 40 ms sleep.
                if (PacketSeqCount >= 1)
                {
                    PacketSeqCount = 0;
                    Thread.Sleep(40);
                }
            }
        }

        /// <summary>
        /// DSP packet layout: the same 20-byte header with indicator 0 and 499 at offset 16, then
        /// 500 floats at offset 20 + 4i, so the last float is at 2016 in a 2020-byte buffer.
        /// </summary>
        private void GenerateFakeDspData()
        {
            PRIRORA.UtilsLib.ThreadManager.Add((string)null);
            _generateFakeDspMeterData = true;
            Random r = new Random();
            int PacketIndicator = 0;
            int PacketSeqCount = 0;
            while (_generateFakeDspMeterData)
            {
                GenericForward gf = new GenericForward();
                gf.Data = new byte[(4* 500) + 20];

                Buffer.BlockCopy(BitConverter.GetBytes(PacketIndicator), 0, gf.Data, 0, 4);
                Buffer.BlockCopy(BitConverter.GetBytes(PacketSeqCount), 0, gf.Data, 4, 4);
                Buffer.BlockCopy(BitConverter.GetBytes((Int32)0), 0, gf.Data, 8, 4); // Unused
                Buffer.BlockCopy(BitConverter.GetBytes((Int32)0), 0, gf.Data, 12, 4); // Unused


                int redundibilityIndex = 499;
                Buffer.BlockCopy(BitConverter.GetBytes(redundibilityIndex), 0, gf.Data, 16, 4);

                for (int i = 0; i < 500; i++)
                {
                    float output = (float)r.NextDouble();
                    // Values are in [0,1), or [0.25,1.25) while the overload toggle is on.
                    if (_alternateFakeData)
                    {
                        output += 0.25f;
                    }

                    Buffer.BlockCopy(BitConverter.GetBytes(output), 0, gf.Data, i * 4 + 20, 4);
                }
                lock (_forwardersLock)
                {
                    _forwardersCopy.ForEach(gf.Forward);
                }
                PacketSeqCount++;
                // Sends 24 packets back to back with sequence numbers 0–23, then sleeps 40 ms.
                if (PacketSeqCount >= 24)
                {
                    PacketSeqCount = 0;
                    Thread.Sleep(40);
                }
            }
        }

        private void ShowRecIndexHandler()
        {
            Console.WriteLine("Receive packet index: {0}", _dataPacketIndicator);
        }

        private void ShowMeterDataForwarder(String tabs)
        {
            Console.WriteLine(string.Format("{0}Recevived packet index (increments with each packet received): {1}", tabs, _dataPacketIndicator));

            Console.WriteLine(tabs + "Forwarders:");
            foreach (KeyValuePair<String, UdpMeterDataSender> kv in _forwarders)
            {
                Console.WriteLine(tabs + "  Forwarder for " + kv.Key);
                kv.Value.Dump(tabs + "    ");
            }
            Console.WriteLine(tabs + "Listeners:");
            foreach (KeyValuePair<ForwardedMeterSource, UdpMeterDataReceiver> kv in _receivers)
            {
                Console.WriteLine(string.Format("{0}  Listener for {1}", tabs, kv.Key));

                kv.Value.PrintStatus(tabs + "    ");
            }
            Console.WriteLine(string.Format("{0}Active DSP meter source: {1}", tabs, _activeSender));
            // Elapsed time is the current TickCount minus the tick of the last forwarded DSP
            // packet.
            Console.WriteLine(tabs + "Last DSP meter data processed: " + (_lastPacketSenderChange == 0 ? "Never" : String.Format("{0}ms ago", (Environment.TickCount - _lastPacketSenderChange))));
        }
        #endregion

        /// <summary>
        /// Holds one packet so that Forward can be passed to List.ForEach; the same array is sent
        /// to each destination in turn.
        /// </summary>
        private class GenericForward
        {
            public byte[] Data;

            public void Forward(UdpMeterDataSender sender)
            {
                sender.SendData(Data);
            }
        }
    }
}
