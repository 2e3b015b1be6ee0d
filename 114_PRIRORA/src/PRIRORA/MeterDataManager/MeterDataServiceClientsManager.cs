/*
 * Runs a background thread that, every three seconds until application shutdown, connects or
 * disconnects the raw meter data client and the forwarder client according to this machine's rank
 * and, for primary-like ranks, the connectivity mode. The constructor wires the two clients'
 * host-IP events so this singleton re-raises them, starts the loop and registers diagnostic
 * commands with the command interpreter. The rank is fetched lazily and kept once it is anything
 * other than None, while the connectivity mode is read afresh on each pass. The loop thread sets a
 * volatile flag while it runs, and StartConnectionLoop declines to start another thread while that
 * flag is true.
 */
using System;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;

using MeterDataServices;
using PRIRORA.CmdInterp;
using PRIRORA.CmdInterp.OutputFormatting;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.MeterDataServices;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterDataManager
{
    /// <summary>
    /// Keeps the connections to the raw meter data service and the meter data forwarder service
    /// in line with the rank of this machine and the configured connectivity mode.
    /// </summary>
    public sealed class MeterDataServiceClientsManager : Singleton<MeterDataServiceClientsManager>
    {
        /// <summary>
        /// Trace source for loop progress, connect and disconnect decisions, and loop failures.
        /// </summary>
        static readonly private SeverityTraceSource s_trace = new SeverityTraceSource("MeterDataServiceClientsManager", SourceLevels.Information);
        /// <summary>
        /// Two-column table used by ShowInformation, with one row per client: its type name and the
        /// IP of the service it points at.
        /// </summary>
        static readonly Tabulator<(string Name, string IPAddr)> s_tabulator =
            new Tabulator< (string Name, string IPAddr) >(
                new ColumnDefinition< (string Name, string IPAddr) >("Client Type",
                            ( c => c.Name )),
                new ColumnDefinition< (string Name, string IPAddr) >("IP address of service connected to", 
                            ( c => c.IPAddr))
            );
        
        /// <summary>
        /// Both clients are created with the manager and live as long as the singleton. The loop
        /// thread alone decides whether each one is connected.
        /// </summary>
        readonly RawMeterDataServiceClient m_rawMeterDataServiceClient = new RawMeterDataServiceClient();
        readonly MeterDataForwarderServiceClient m_MeterDataForwarderServiceClient = new MeterDataForwarderServiceClient();
        
        /// <summary>
        /// Starts at the enum default and is queried from NetworkGroupManager only while it equals
        /// None. Once it holds another rank it is not refreshed, so later rank changes are not
        /// picked up by the running loop.
        /// </summary>
        MachineRank m_machineRank;
 
        /// <summary>
        /// Written by the loop thread and read by StartConnectionLoop, which can run on the command
        /// interpreter's thread, so volatile keeps each read current.
        /// </summary>
        volatile bool m_connectionLoopRunning;

        public MeterDataServiceClientsManager()
        {
            // Subscribed before the loop starts, so a host-IP change raised by the first
            // connection attempt is already forwarded to this manager's subscribers.
            m_rawMeterDataServiceClient.ServiceHostIpChanged += OnRawMeterServiceHostIpChanged;
            m_MeterDataForwarderServiceClient.ServiceHostIpChanged += OnMeterDataForwarderServiceHostIpChanged;
            
            StartConnectionLoop();
            AddCommands();
        }

        public bool IsConnectedToRawMeterDataService
        {
            get { return m_rawMeterDataServiceClient.IsConnected; }
        }

        public bool IsConnectedToMeterDataForwarderService
        {
            get { return m_MeterDataForwarderServiceClient.IsConnected; }
        }

        /// <summary>
        /// Raised when the host IP of the raw meter data service has changed.
        /// </summary>
        public event EventHandler<MeterDataServiceEndpointHostEventArgs> RawMeterServiceHostIpChanged;

        /// <summary>
        /// Raised when the host IP of the meter data forwarder service has changed.
        /// </summary>
        public event EventHandler<MeterDataServiceEndpointHostEventArgs> MeterDataForwarderServiceHostIpChanged;
        
        /// <summary>
        /// Event handler for the ServiceHostIpChanged event published by the embedded
        /// RawMeterDataServiceClient.  It just passes the event up to the MeterDataServiceClientsManager level.
        /// </summary>
        void OnRawMeterServiceHostIpChanged(object sender, MeterDataServiceEndpointHostEventArgs e)
        {
            // Re-raises the client's event with this manager as sender. The null-conditional call
            // makes it a no-op when nobody has subscribed.
            RawMeterServiceHostIpChanged?.Invoke(this, e);
        }

        void OnMeterDataForwarderServiceHostIpChanged(object sender, MeterDataServiceEndpointHostEventArgs e)
        {
            MeterDataForwarderServiceHostIpChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Called once from the constructor and again on demand from the "StartConnectionLoop"
        /// command, for example after the loop has ended on an exception.
        /// </summary>
        void StartConnectionLoop()
        {
            if (m_connectionLoopRunning)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0,
                      "Tried to start services connection, but it is already running.");
                return;
            }
               
            s_trace.TraceEvent(TraceEventType.Information, 0,
                                        "Starting services connection loop.");
            var thread = new Thread(ConnectLoopProc);
            // A background thread does not keep the process alive at exit. The loop also stops by
            // itself when the shutdown flag is seen.
            thread.IsBackground = true;
            thread.Start();
        }

        void ConnectLoopProc()
        {
            try
            {
                ThreadManager.AddAndSetDebugName("MeterDataServiceClientsManager service connection loop");

                // Set on the new thread rather than in StartConnectionLoop, so the flag only reads
                // true once the loop body is actually running.
                m_connectionLoopRunning = true;
                // Shutdown is checked once per pass, so the thread may linger up to one 3-second
                // sleep after shutdown begins.
                while (!LifetimeManagement.ApplicationIsShuttingDown)
                {
                    if(m_machineRank == MachineRank.None)
                    {
                        m_machineRank = NetworkGroupManager.Instance.GetMachineRank();
                    }
                    // For these three ranks the forwarder client is always dropped, and the raw
                    // client follows the connectivity mode.
                    if (m_machineRank == MachineRank.Primary || m_machineRank == MachineRank.RedundantPrimary || m_machineRank == MachineRank.Tertiary)
                    {
                        // Unlike the other disconnect paths, this one writes no trace message.
                        if (m_MeterDataForwarderServiceClient.ConnectionStarted)
                        {
                            m_MeterDataForwarderServiceClient.DisconnectFromService();
                        }

                        // Read on every pass, so a mode change takes effect within about three
                        // seconds.
                        ConnectivityMode connectivityMode = Singleton<global::MeterDataManager.ConnectivityModeListener>.Instance.ConnectivityMode;
                        if (connectivityMode == ConnectivityMode.Normal)
                        {
                            if (!m_rawMeterDataServiceClient.ConnectionStarted)
                            {
                                s_trace.TraceEvent(TraceEventType.Information, 0,
                                    $"Attempting to connect to RawMeterDataService due to: ConnectivityMode {connectivityMode}, MachineRank {m_machineRank}");
                                m_rawMeterDataServiceClient.ConnectToServiceIfNotConnected();
                            }
                        }
                        else if ((connectivityMode == ConnectivityMode.OnlyDataManager || connectivityMode == ConnectivityMode.Isolated) && m_rawMeterDataServiceClient.ConnectionStarted)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                $"Disconnecting from RawMeterDataService due to: ConnectivityMode {connectivityMode}, MachineRank {m_machineRank}");
                            m_rawMeterDataServiceClient.DisconnectFromService();
                        }
                    }
                    else if (m_machineRank == MachineRank.Secondary)
                    {
                        if (m_rawMeterDataServiceClient.ConnectionStarted)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                $"Disconnecting from RawMeterDataService due to: MachineRank {m_machineRank}");
                            m_rawMeterDataServiceClient.DisconnectFromService();
                        }
                        if (!m_MeterDataForwarderServiceClient.ConnectionStarted)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                $"Attempting to connect to MeterDataForwarderService due to: MachineRank {m_machineRank}");
                            m_MeterDataForwarderServiceClient.ConnectToServiceIfNotConnected();
                        }
                    } 
                    else
                    {
                        if (m_MeterDataForwarderServiceClient.ConnectionStarted)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                $"Disconnecting from MeterDataForwarderService due to: MachineRank {m_machineRank}");
                            m_MeterDataForwarderServiceClient.DisconnectFromService();
                        }
                        if (m_rawMeterDataServiceClient.ConnectionStarted)
                        {
                            s_trace.TraceEvent(TraceEventType.Information, 0,
                                $"Disconnecting from RawMeterDataService due to: MachineRank {m_machineRank}");
                            m_rawMeterDataServiceClient.DisconnectFromService();
                        }
                    }

                    // Polling interval. A change in rank lookup, mode or connection state is acted
                    // on at the next pass, at most 3 seconds later.
                    Thread.Sleep(3000);
                }
            }
            catch (Exception e)
            {
                // Any exception ends the loop for good. It is only logged here, and the finally
                // block makes a restart through the command possible.
                s_trace.TraceEvent(TraceEventType.Error, 0, e.ToString());
            }
            finally
            {
                // Cleared on every exit path, so StartConnectionLoop will start a fresh thread
                // afterwards.
                m_connectionLoopRunning = false;
                ThreadManager.ClearDebugName();
            }
        }

        void AddCommands()
        {
            // Groups the diagnostic commands under one interpreter level: "Show" prints the table
            // and "StartConnectionLoop" restarts the loop.
            var cmdLevel = new CmdLevel("Service Clients", "Meter data endpoint service client diagnostics");
            cmdLevel.AddCmd(new Cmd("Show", "Show services", ShowInformation));
            cmdLevel.AddCmd(new Cmd("StartConnectionLoop", "Attempts to start the services connection loop", StartConnectionLoop));
            Interp.Instance.AddCmd(cmdLevel);
        }

        void ShowInformation()
        {
            // Builds the two rows in a fixed order, raw client first and forwarder client second.
            Console.WriteLine(s_tabulator.Tabulate(new (string, string)[]
                             {
                                 (m_rawMeterDataServiceClient.GetType().ToString(), m_rawMeterDataServiceClient.GetServiceEndpointIp().ToString()),
                                 (m_MeterDataForwarderServiceClient.GetType().ToString(), m_MeterDataForwarderServiceClient.GetServiceEndpointIp().ToString())
                             }, false));
        }
    }
}
