using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using PRIRORA.DanteDotNet.ConMon;
using DanteFacade;
using DanteFacade.ConMon;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.CmdInterp;
using DraneNo.Metering;
using static PRIRORA.DanteDotNet.DanteAPI;

namespace PRIRORA.DraneNo.Metering
{
    /// <summary>
    /// Singleton class that provides a client-server-like relationship between clients that want to receive dante
    /// metering information (clients), and the ConMon component of DanteDotNet (server).
    /// </summary>
    public class MeteringServer : IServesMetering<MeteringClient>, IServesMetering, IDisposable
    {
        private static readonly Lazy<MeteringServer> s_Instance = new Lazy<MeteringServer>(() => new MeteringServer());

        public static MeteringServer Instance => s_Instance.Value;

        private static readonly SeverityTraceSource s_TraceSource = MeteringTrace.Source;

        private readonly SlotUpdater m_MeterValues;
        private readonly SlotNumberPool m_SynchronizedSequenceGenerator;
        private readonly MeteringServerClientRegistry m_MeteringServerClientRegistry = new MeteringServerClientRegistry();

        private bool m_IsStarted;
        private bool m_RegistryChanged;
        private readonly object m_IsStartedLock = new object();
        private bool _fakeThreadRunning;    // used to start/stop fake-dante-meter thread. fake code is useful for debug.

        /// <summary>
        /// Private constructor; instance is created with the first call to Instance.
        /// </summary>
        private MeteringServer()
        {
            m_MeterValues = SlotUpdater.Instance;
            m_SynchronizedSequenceGenerator = new SlotNumberPool();
            CreateDebugCommands();
        }

        /// <summary>
        /// Returns a text name for the specified device or null if it can't be found.
        /// </summary>
        private static string ResolveIdA2N(DeviceId ddDeviceId)
        {
            return DanteDotNet.Browsing.DeviceExtensions.ResolveIdToName(ddDeviceId);
        }

        private void SubscribeToMessages()
        {
            ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(
                new MonitoringMessageRequest(ChannelType.Metering, ChannelDirection.RX, true));
        }

        private void UnsubscribeFromMessages()
        {
            ConMonClient.ChannelRegistrar.RequestReceiveMonitoringMessages(
                new MonitoringMessageRequest(ChannelType.Metering, ChannelDirection.RX, false));
        }

        private void SubscribeToChannel(string deviceName)
        {
            ConMonClient.DeviceChannelSubscriber.Subscribe(new SubscriptionRequest(ChannelType.Metering, deviceName));
        }

        private void UnsubscribeFromChannel(string deviceName)
        {
            ConMonClient.DeviceChannelSubscriber.Unsubscribe(new SubscriptionRequest(ChannelType.Metering, deviceName));
        }

        /// <summary>
        /// Gets a value indicating whether this <see cref="MeteringServer"/> is subscribed.
        /// </summary>
        /// <value><c>true</c> if the server is subscribed; otherwise, <c>false</c>.</value>
        public bool IsStarted
        {
            get
            {
                lock (m_IsStartedLock)
                {
                    return m_IsStarted;
                }
            }
        }

        /// <summary>
        /// Starts working as a server.
        /// </summary>
        public void Start()
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Start({0}).", ConMonClient);
            lock (m_IsStartedLock)
            {
                if (m_IsStarted)
                {
                    throw new InvalidOperationException("MeteringServer has already been started.");
                }

                // The handler is attached and messages requested inside the lock, so a second
                // Start throws before subscribing twice.
                ConMonClient.ReceivedMeteringMessage += OnReceivedMeteringMessage;
                SubscribeToMessages();
                m_IsStarted = true;
            }

            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Start: metering server has been started.");
        }

        /// <summary>
        /// Stops working as a server.
        /// </summary>
        public void Stop()
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Stop.");
            lock (m_IsStartedLock)
            {
                // Stop does not check m_IsStarted, so calling it on a server that never started
                // still unsubscribes and drops all clients.
                ConMonClient.ReceivedMeteringMessage -= OnReceivedMeteringMessage;
                UnsubscribeFromMessages();
                DropAllClients();
                m_IsStarted = false;
            }

            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.Stop: metering server has been stopped.");
        }

        private void SendCurrentMeterValuesToClients(MeteringRxMessage meteringMessage)
        {
            // Only clients registered for the message's source device receive its values; messages
            // from unwatched devices are ignored.
            var clients = m_MeteringServerClientRegistry.TryGetClients(meteringMessage.Head.SourceDeviceId);
            if (clients == null)
            {
                return;
            }
            MeterValue[] txMeterValues = meteringMessage.GetTxMeterValues();
            MeterValue[] rxMeterValues = meteringMessage.GetRxMeterValues();
            foreach (var client in clients)
            {
                m_MeterValues.UpdateMeters(client, txMeterValues, rxMeterValues);
            }
        }

        /// <summary>
        /// Connects a client to the server
        /// </summary>
        /// <param name="meteringClient"></param>
        /// <returns>true if the client has been connected, false if it had already been connected previously or its slots could not be registered</returns>
        public bool ConnectClient(MeteringClient meteringClient)
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.ConnectClient({0})", meteringClient);

            bool newClient;
            // Returns false for a client that is already connected, compared by reference.
            if (!m_MeteringServerClientRegistry.ConnectClient(meteringClient, out newClient))
            {
                return false;
            }

            // If its slot range cannot be registered the client is removed again, so the registry
            // never holds a client whose slots were refused.
            if (!m_SynchronizedSequenceGenerator.Reserve(meteringClient.SlotRange))
            {
                bool lastClientForDevice;
                m_MeteringServerClientRegistry.DisconnectClient(meteringClient, out lastClientForDevice);
                return false;
            }

            // Signals the fake meter thread to refetch its client list.
            m_RegistryChanged = true;

            // newClient is true only for the first client on a device, so the device's channel is
            // subscribed once however many clients watch it.
            if (newClient)
            {
                var deviceName = ResolveIdA2N(meteringClient.DeviceId);
                // When the device name cannot be resolved the client stays connected but no
                // channel subscription is made.
                if (deviceName != null)
                {
                    SubscribeToChannel(deviceName);
                }
            }

            return true;
        }

        /// <summary>
        /// Disconnects an already connected client from the server
        /// </summary>
        public void DisconnectClient(MeteringClient client)
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.DisconnectClient({0})", client);

            bool lastClientForDevice;
            // Unknown clients return early, so HandleDroppedFromServer is only called for clients
            // that were actually connected.
            if (!m_MeteringServerClientRegistry.DisconnectClient(client, out lastClientForDevice))
            {
                return;
            }

            m_RegistryChanged = true;

            m_SynchronizedSequenceGenerator.Release(client.SlotRange);

            // The channel is unsubscribed only when the last client for the device leaves,
            // matching the single subscribe in ConnectClient.
            if (lastClientForDevice)
            {
                var deviceName = ResolveIdA2N(client.DeviceId);
                if (deviceName != null)
                {
                    UnsubscribeFromChannel(deviceName);
                }
            }

            client.HandleDroppedFromServer();
        }

        /// <summary>
        /// Removes a device from the server, removing associated clients in the process
        /// </summary>
        public void RemoveDevice(DeviceId deviceId)
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.RemoveDevice({0})", deviceId);

            var removedClients = m_MeteringServerClientRegistry.RemoveDevice(deviceId);
            if (removedClients == null)
            {
                return;
            }

            m_RegistryChanged = true;

            var deviceName = ResolveIdA2N(deviceId);
            // If the name cannot be resolved no channel unsubscription is made, but the removed
            // clients still release their slots and get HandleDroppedFromServer.
            if (deviceName != null)
            {
                UnsubscribeFromChannel(deviceName);
            }

            foreach (var removedClient in removedClients)
            {
                m_SynchronizedSequenceGenerator.Release(removedClient.SlotRange);
                removedClient.HandleDroppedFromServer();
            }
        }

        private void DropAllClients()
        {
            s_TraceSource.TraceEvent(TraceEventType.Information, 0, "MeteringServer.DropAllClients");

            // Slots are released in bulk here instead of per client as in DisconnectClient.
            m_SynchronizedSequenceGenerator.Reset();

            var clients = m_MeteringServerClientRegistry.RemoveAllClients();
            m_RegistryChanged = true;


            // Each distinct device is unsubscribed once; devices whose names cannot be resolved
            // are skipped.
            foreach (var deviceName in clients.Select(client => client.DeviceId).Distinct().Select<DeviceId, string>(ResolveIdA2N).WhereNotNull())
            {
                UnsubscribeFromChannel(deviceName);
            }

            foreach (var client in clients)
            {
                client.HandleDroppedFromServer();
            }
        }

        private void OnReceivedMeteringMessage(object sender, MeteringMessageEventArgs e)
        {
            MeteringRxMessage meteringMessage = e.MeteringMessage;
            if (meteringMessage != null)
            {
                SendCurrentMeterValuesToClients(meteringMessage);
            }
        }

        /// <summary>
        /// Dispose will Stop the metering server.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            if (disposing)
            {
                Stop();
            }
        }

        private void CreateDebugCommands()
        {
            CmdLevel Level = new CmdLevel("DanteMeteringServer", "Dante Metering Server diagnostics");
            Level.AddCmd(new Cmd("FAKE", "Generate fake meter values (toggle)", ToggleFake));
            Singleton<Interp>.Instance.AddCmd(Level);
        }

        //
        // toggles fake thread
        //
        private void ToggleFake()
        {
            // The flag is set by the thread itself, so toggling twice quickly before it starts can
            // launch a second thread.
            if (_fakeThreadRunning == false)
            {
                Thread thread = new Thread(FakeThreadProc);
                thread.Name = "Fake Dante Meter Values";
                thread.IsBackground = true;
                ThreadManager.Add(thread);
                thread.Start();
            }
            else
            {
                _fakeThreadRunning = false;     // tell thread to quit next loop
            }
        }

        //
        // fake meter-value generation, useful for debug when no dante meters are available
        //
        private void FakeThreadProc()
        {
            // initialize background thread as such for clean shutdown later
            ThreadManager.Add((string)null);
            _fakeThreadRunning = true;

            Random rm = new Random();
            MeteringClient[] clients = null;

            while (_fakeThreadRunning)      // end thread by toggling the FAKE command to turn off _fakeThreadRunning
            {
                // +++ code to grab client server-registry is not safe against races, but is reasonable for this debug code. +++

                if ((clients == null) || (m_RegistryChanged))
                {
                    // get server-registry
                    clients = m_MeteringServerClientRegistry.GetClients();       // while thread running, get list of registered clients
                }

                // go thu registry and make some fake meter values
                foreach (MeteringClient theClient in m_MeteringServerClientRegistry.GetClients() ?? new MeteringClient[0])      // internal code makes new Enumerable, so safe'ish
                {
                    // array size for tx and rx values
                    uint txChannelsStartTicks = theClient.ChannelRanges.TxChannels.StartingOffset;
                    // A null channel count falls back to the client's slot range count. Example:
                    // offset 4 with count 8 gives a tx array of 12, with indexes 4 to 11 filled.
                    uint txChannelsCount = theClient.ChannelRanges.TxChannels.Count.HasValue ? theClient.ChannelRanges.TxChannels.Count.Value : theClient.SlotRange.Count;
                    uint rxChannelsStartTicks = theClient.ChannelRanges.RxChannels.StartingOffset;
                    uint rxChannelsCount = theClient.ChannelRanges.RxChannels.Count.HasValue ? theClient.ChannelRanges.RxChannels.Count.Value : theClient.SlotRange.Count;
                    uint AllTicksTotal = txChannelsStartTicks + txChannelsCount;
                    uint AllRxTicksTotal = rxChannelsStartTicks + rxChannelsCount;

                    // create metering value arrays
                    MeterValue[] txValues = new MeterValue[AllTicksTotal];
                    MeterValue[] rxValues = new MeterValue[AllRxTicksTotal];

                    // Iteration runs over tx channels first, then rx; i minus the tx count gives
                    // the rx position.
                    for (int i = 0; i < (txChannelsCount + rxChannelsCount); i++)
                    {
                        // make fake meter value
                        float fakeValue = (float)rm.NextDouble() * 20.0F - 20.0F;
                        MeterValue fakeMeterValue = new MeterValue(fakeValue, false);
                        // put it in the tx or rx array, depending on where it is
                        if (i < txChannelsCount)
                        {
                            txValues[txChannelsStartTicks + i] = fakeMeterValue;
                        }
                        else
                        {
                            rxValues[rxChannelsStartTicks + (i - txChannelsCount)] = fakeMeterValue;
                        }
                    }

                    m_MeterValues.UpdateMeters(theClient, txValues, rxValues);

                }

                // small sleep between each batch of fake meter values
                Thread.Sleep(40);

            }   // while


        }   // FakeThreadProc
    }
}
