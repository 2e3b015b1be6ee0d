/*
 * Tracks, on the server side, the remote clients that are authenticating with this machine. It
 * turns their state into display rows with connect and disconnect commands, and maps accepted
 * clients onto numbered slots. Updates to the authentication database trigger UpdateClientList,
 * which refreshes the slot data, rebuilds the row and status lists and sends both to the displays
 * through assigner functions. Commands from displays arrive through OnConnectionCommandReceive and
 * become allow or disconnect requests on the authentication database. Slot add and remove events
 * are passed on to the project's slot assignments, to the displays and, when present, to the start
 * sequencer.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.ServiceModel;
using System.Threading.Tasks;
using ConnectivityDiscovery;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes.Connectivity;
using PRIRORA.SystemStartSequencerClientLib;
using PRIRORA.TempestUtils;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using Project = PRIRORA.ProjectLib.Project;

    /// <summary>
    /// Constructing an instance subscribes it to slot events and, in some modes, to authentication,
    /// unsubscribe and shutdown events, so a second instance would double every reaction.
    /// </summary>
    public class ServerToClientConnectivity
    {
        #region Member data...
        private static readonly SeverityTraceSource MyTraceSource = new SeverityTraceSource("ServerToClientConnectivity", SourceLevels.Warning);

        /// <summary>
        /// These public names are used to construct the four assigner functions in the constructor.
        /// </summary>
        public const string ServerSetFuncName = "AudioServerConnectivityCommand";
        public const string ServerChangedFuncName = "AudioServerClientList";
        public const string AuthStatusFuncName = "AudioServerClientsStatus";
        public const string ServerToClientSlotAssignmentFuncName = "AudioServerToClientSlotAssignment";

        private readonly ConnectivityAssignerFunction clientListFunction;
        private readonly ConnectivityAssignerFunction clientsStatusFunction;
        private readonly ServerToClientSlotAssignerFunction slotAssignmentFunction;

        private readonly RemoteClientSlots clientSlots;

        /// <summary>
        /// This is the last snapshot from the authentication database. It stays null until the
        /// first UpdateClientList, which is why the listing methods fall back to empty lists.
        /// </summary>
        private List<AuthenticatingSubscriberInformation> authenticatingClients;
        /// <summary>
        /// These are the rows sent to displays: the authenticating clients minus mixing consoles
        /// and minus machines in our own network group.
        /// </summary>
        private List<RemoteMachineData> clientsForDisplay;
        private readonly object clientListLock = new object();

        private readonly AutoAcceptSlotGenericFunction autoAuthenticateContext;

        /// <summary>
        /// The authentication, local-unsubscribe and shutdown handlers are attached only in
        /// development mode or on, or pretending to be on, a console. Otherwise the list refreshes
        /// only when UpdateClientList is called from outside.
        /// </summary>
        private readonly bool handleAuthenticationEvents = UtilsLib.ProcessUtil.IsInDevelopmentMode || TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole;
        #endregion

        #region Constructor
        public ServerToClientConnectivity()
        {
            // The slot table covers indexes up to Server.MaxRemoteClientIndex. The handlers
            // attached next keep the project's slot assignments in step with it.
            clientSlots = new RemoteClientSlots(Server.MaxRemoteClientIndex);
            
            ClientSlots.ClientSlotAssignmentAdded += OnClientSlotAssignmentAdded;
            ClientSlots.ClientSlotAssignmentRemoved += OnClientSlotAssignmentRemoved;

            if (handleAuthenticationEvents)
            {
                AuthenticationDatabase.Instance.AuthenticationDatabaseUpdated += OnAuthenticationDatabaseUpdated;
                Singleton<Project>.Instance.Server.Actions.LocalFPClientUnsubscribed += OnLocalFPClientUnsubscribed;

                LifetimeManagement.OnBeginShutDown += OnBeginShutdown;
            }
            
            clientListFunction = new ConnectivityAssignerFunction(ServerChangedFuncName, AssignerRegularity.DiscreteControl, 0, 0);
            clientsStatusFunction = new ConnectivityAssignerFunction(AuthStatusFuncName, AssignerRegularity.DiscreteControl, 0, 0);
            slotAssignmentFunction = new ServerToClientSlotAssignerFunction(ServerToClientSlotAssignmentFuncName, AssignerRegularity.DiscreteControl, 0, 0);

            // The command setter is not kept in a field. Its callback, OnConnectionCommandReceive,
            // is how display commands reach this class.
            var setter = new ConnectivityCommandAssignerFunction(ServerSetFuncName, AssignerRegularity.DiscreteControl, 0, 0, OnConnectionCommandReceive);

            new MasterConnectivityDebugCommands(this);
            // Holds the auto-accept flag read in MakeRemoteClientData. When it is true, a client
            // with a valid password gets slot 1 without operator action, if that slot is free.
            autoAuthenticateContext = new AutoAcceptSlotGenericFunction(1);
        }
        #endregion

        #region Internal properties
        internal RemoteClientSlots ClientSlots { get { return clientSlots; } }

        #endregion

        #region Public methods
        /// <summary>
        /// Rebuilds everything under clientListLock so that a display command cannot act on a
        /// half-built list. Slot data is updated from the fresh snapshot before the rows are built,
        /// because MakeRemoteClientData looks up each client's slot and the free slots.
        /// </summary>
        public void UpdateClientList()
        {
            lock (clientListLock)
            {
                authenticatingClients = AuthenticationDatabase.Instance.GetAuthenticatingClients().ToList();
                MyTraceSource.TraceEvent(TraceEventType.Information, 0, "UpdateClientList: starting with {0} clients", authenticatingClients.Count);

                foreach (AuthenticatingSubscriberInformation authenticatingSubscriberInformation in authenticatingClients)
                {
                    MyTraceSource.TraceEvent(TraceEventType.Information, 0, "UpdateClientList: {0}", authenticatingSubscriberInformation.NetworkComponentType);
                }

                ClientSlots.UpdateClientSlotData(authenticatingClients);

                clientsForDisplay = new List<RemoteMachineData>();
                // Mixing consoles still take part in the slot update above but never get a display
                // row.
                foreach (AuthenticatingSubscriberInformation authenticatingSubscriberInformation in authenticatingClients.Where(en => en.NetworkComponentType != NetworkComponentType.MixingConsole))
                {
                    if (!NetworkDatabase.Instance.MachineInSameNetworkGroupAsUs(authenticatingSubscriberInformation.IpAddress))
                    {
                        clientsForDisplay.Add(MakeRemoteClientData(authenticatingSubscriberInformation));
                    }
                }
                clientListFunction.SendToDisplays(new RemoteMachineListValueEventArgs(clientsForDisplay));
                // Runs after the list is sent so that the status list is built from the rows just
                // produced, one entry per row in the same order.
                UpdateClientsStatus();
            }
        }

        internal void ListDeployment()
        {
            lock (clientListLock)
            {
                Console.WriteLine("Authenticating Clients For Display:");
                Console.WriteLine();
                foreach (RemoteMachineData remoteMachineData in clientsForDisplay ?? new List<RemoteMachineData>())
                {
                    Console.WriteLine(remoteMachineData);
                }
            }
        }

        internal void TestNode()
        {
            Console.WriteLine("Authenticating Clients:");
            Console.WriteLine();
            foreach (AuthenticatingSubscriberInformation authenticatingSubscriberInformation in authenticatingClients ?? new List<AuthenticatingSubscriberInformation>())
            {
                authenticatingSubscriberInformation.Show("    ");
                Console.WriteLine();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Derives each status from the row text alone. For example, "Connected (slot 2)" yields
        /// Applying, while "Offline" or "Awaiting authorisation" yields Removing.
        /// </summary>
        private void UpdateClientsStatus()
        {
            ConnectionDataValueEventArgs operationData = new ConnectionDataValueEventArgs();

            foreach (RemoteMachineData remoteMachineData in clientsForDisplay)
            {
                if (remoteMachineData.Statusinfo.Contains("Connected"))
                {
                    operationData.Connections.Add(new ConnectivityClientConnectionData {ClientStatus = ClientConnectionStatus.Applying });
                }
                else
                {
                    operationData.Connections.Add(new ConnectivityClientConnectionData { ClientStatus = ClientConnectionStatus.Removing });
                }
            }

            clientsStatusFunction.SendToDisplays(operationData);
        }

        /// <summary>
        /// Picks one status per client in priority order: connection problem, then accepted, then
        /// valid password, and otherwise still waiting for a password.
        /// </summary>
        private RemoteMachineData MakeRemoteClientData(AuthenticatingSubscriberInformation client)
        {
            var rcd = new RemoteClientData
            {
                Name = NetworkDatabase.Instance.GetMachineName(client.IpAddress),
                UserName = NetworkDatabase.Instance.GetUserName(client.IpAddress),
                IpAddress = client.IpAddress,
                NetworkComponentType = client.NetworkComponentType.ToString(),
            };

            // Null when the client holds no slot; the status text then gets no slot suffix.
            int? index = ClientSlots.GetSlotForClientIpAddress(client.IpAddress);
            string slotString = "";
            if (index.HasValue)
            {
                slotString = string.Format(" (slot {0})", index.Value);
            }

            MyTraceSource.TraceEvent(TraceEventType.Information, 0, "MakeRemoteClientData: client {0} has showfile slot={1}", client.IpAddress, index.HasValue ? index.Value.ToString(CultureInfo.InvariantCulture) : "null");
            MyTraceSource.TraceEvent(TraceEventType.Information, 0, "AuthClient: conprob={0} accepted={1} pwdok={2} slot={3}", client.ConnectionProblem, client.ConnectionAccepted, client.PasswordAttemptValid, index.HasValue ? index.Value.ToString(CultureInfo.InvariantCulture) : "null");

            if (client.ConnectionProblem)
            {
                rcd.Statusinfo = "Offline" + slotString;
                rcd.Commands = MakeDisconnectCommands(rcd, index);
            }
            else if (client.ConnectionAccepted)
            {
                rcd.Statusinfo = "Connected" + slotString;
                rcd.Commands = MakeDisconnectCommands(rcd, index);
            }
            else if (client.PasswordAttemptValid)
            {
                // A valid-password client that already holds a slot above 0 is allowed back into
                // that same slot. This pass sets no status text or commands for its row; slot 0
                // counts as no slot.
                if (index.HasValue && index.Value > 0)
                {
                    AuthenticateAndAssignSlotToClient(rcd.IpAddress, rcd.NetworkComponentType, index);
                }
                else if (ClientSlots.GetFreeSlots().Count == 0)
                {
                    rcd.Statusinfo = "No connection slots left";
                    rcd.Commands = MakeDisconnectCommands(rcd, null);
                }
                else if (autoAuthenticateContext.CurrentBoolValue.BoolValue && ClientSlots.GetFreeSlots().Contains(1))
                {
                    rcd.Statusinfo = "Auto authenticating...";
                    AuthenticateAndAssignSlotToClient(rcd.IpAddress, rcd.NetworkComponentType, 1);
                }
                else
                {
                    rcd.Statusinfo = "Awaiting authorisation";
                    rcd.Commands = MakeAuthorisationCommands(rcd);
                }
            }
            else
            {
                rcd.Statusinfo = "Awaiting password from user";
                rcd.Commands = MakeDisconnectCommands(rcd, index);
            }

            MyTraceSource.TraceEvent(TraceEventType.Information, 0, "MakeRemoteClientData: made client data \"{0}\"", rcd);

            return rcd;
        }

        /// <summary>
        /// Builds a single Disconnect command. The slot index travels with it, and the disconnect
        /// handler uses it only for logging.
        /// </summary>
        private List<RemoteMachineCommandData> MakeDisconnectCommands(RemoteClientData clientData, int? slotIndex)
        {
            var remoteMachineCommands = new List<RemoteMachineCommandData>();

            var rmcd = new RemoteClientCommandData(clientData, ClientConnectionCommand.Disconnect, "Disconnect")
            {
                SlotAssignmentIndex = slotIndex
            };

            remoteMachineCommands.Add(rmcd);

            return remoteMachineCommands;
        }

        /// <summary>
        /// Builds one Connect command per free slot, then a trailing Disconnect with no slot. For
        /// example, free slots 2 and 4 give "Connect to slot 2", "Connect to slot 4", then
        /// "Disconnect".
        /// </summary>
        private List<RemoteMachineCommandData> MakeAuthorisationCommands(RemoteClientData clientData)
        {
            var remoteMachineCommands = new List<RemoteMachineCommandData>();

            foreach (int index in ClientSlots.GetFreeSlots())
            {
                var rmcd = new RemoteClientCommandData(clientData, ClientConnectionCommand.Connect, "Connect to slot " + index)
                {
                    SlotAssignmentIndex = index
                };

                remoteMachineCommands.Add(rmcd);
            }

            remoteMachineCommands.Add(new RemoteClientCommandData(clientData, ClientConnectionCommand.Disconnect, "Disconnect"));
            
            return remoteMachineCommands;
        }

        /// <summary>
        /// Runs under clientListLock so a command is never applied while UpdateClientList is
        /// rebuilding rows and slots. Command data of any other type is ignored.
        /// </summary>
        private void OnConnectionCommandReceive(RemoteMachineCommandValueEventArgs e)
        {
            lock (clientListLock)
            {  
                if (e.CommandData is RemoteClientCommandData)
                {
                    var rcd = e.CommandData as RemoteClientCommandData;
                    MyTraceSource.TraceEvent(TraceEventType.Information, 0, "OnConnectionCommandReceive: Called with {0}", rcd);
                    if (rcd.ConnectionCommand == ClientConnectionCommand.Connect)
                    {
                        AuthenticateAndAssignSlotToClient(rcd.MachineIpAddress, rcd.MachineComponentType, rcd.SlotAssignmentIndex);
                        return;
                    }
                    if (rcd.ConnectionCommand == ClientConnectionCommand.Disconnect)
                    {
                        DisconnectAndDeassignClientSlot(rcd.MachineIpAddress, rcd.MachineComponentType, rcd.SlotAssignmentIndex);
                    }
                }
            }
        }

        private void AuthenticateAndAssignSlotToClient(string ipAddress, string networkComponentType, int? slotAssignmentIndex)
        {
            MyTraceSource.TraceEvent(TraceEventType.Verbose, 0, "AuthenticateAndAssignSlotToClient: {0} slot={1}", ipAddress, slotAssignmentIndex == null ? "null" : slotAssignmentIndex.Value.ToString(CultureInfo.InvariantCulture));

            // A Connect without a slot index does nothing apart from the trace above.
            if (slotAssignmentIndex != null)
            {
                string ipAddressInUse = ClientSlots.GetIpAddressforSlot(slotAssignmentIndex.Value);
                // A slot may be taken only if it is empty or already held by the same address.
                // Reconnecting a client to its own slot works, but taking another client's slot is
                // refused and logged.
                if (string.IsNullOrWhiteSpace(ipAddressInUse) || ipAddressInUse.Equals(ipAddress))
                {
                    NetworkComponentType networkType;
                    // The component type arrives as text, produced by the enum's ToString in
                    // MakeRemoteClientData, so it is parsed back here. A name that does not parse
                    // is logged and the request is dropped.
                    if (Enum.TryParse(networkComponentType, out networkType))
                    {
                        AuthenticationDatabase.Instance.AllowConnection(ipAddress, networkType, slotAssignmentIndex);
                    }
                    else
                    {
                        MyTraceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateAndAssignSlotToClient: Bad networkComponentType \"{0}\"", networkComponentType);
                    }
                }
                else
                {
                    MyTraceSource.TraceEvent(TraceEventType.Error, 0, "AuthenticateAndAssignSlotToClient: can't assign \"{0}\" to slot {1}, slot is already assigned", ipAddress, slotAssignmentIndex.Value);
                }
            }
        }

        private void DisconnectAndDeassignClientSlot(string ipAddress, string networkComponentType, int? slotAssignmentIndex)
        {
            MyTraceSource.TraceEvent(TraceEventType.Verbose, 0, "DisconnectAndDeassignClientSlot: {0} slot={1}", ipAddress, slotAssignmentIndex == null ? "null" : slotAssignmentIndex.Value.ToString(CultureInfo.InvariantCulture));

            // Only a disconnect request is made here; no slot is freed directly in this method.
            AuthenticationDatabase.Instance.RequestDisconnection(ipAddress, networkComponentType);
        }

        /// <summary>
        /// Applies the new slot to the project's assignments, then tells the displays, then tells
        /// the start sequencer if the process was started through it.
        /// </summary>
        private void OnClientSlotAssignmentAdded(object sender, RemoteClientSlotDataEventArgs e)
        {
            Singleton<Project>.Instance.ServerSlotAssignments.DoSlotAssignCommand(SlotAssignmentCommand.Apply, e.Data.IpAddress, e.Data.Slot, e.Data.MeterBridgeIpAddress);
            slotAssignmentFunction.SendToDisplays(new ServerToClientSlotAssignmentValueEventArgs(SlotAssignmentCommand.Apply, e.Data.Slot));

            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                SystemStartSequencerClient.Instance.AddConnectedRemoteClient(e.Data.IpAddress, e.Data.Slot);
            }
        }
        /// <summary>
        /// Mirrors the added handler, except that the start sequencer is told only the client's
        /// address.
        /// </summary>
        private void OnClientSlotAssignmentRemoved(object sender, RemoteClientSlotDataEventArgs e)
        {
            Singleton<Project>.Instance.ServerSlotAssignments.DoSlotAssignCommand(SlotAssignmentCommand.Remove, e.Data.IpAddress, e.Data.Slot, e.Data.MeterBridgeIpAddress);
            slotAssignmentFunction.SendToDisplays(new ServerToClientSlotAssignmentValueEventArgs(SlotAssignmentCommand.Remove, e.Data.Slot));
            
            if (SystemStartSequencerClient.IsStartedUsingSss)
            {
                SystemStartSequencerClient.Instance.RemoveConnectedRemoteClient(e.Data.IpAddress);
            }
        }

        /// <summary>
        /// When the local client unsubscribes, every authenticating remote client is asked to
        /// disconnect.
        /// </summary>
        private void OnLocalFPClientUnsubscribed(object sender, EventArgs e)
        {
            foreach (AuthenticatingSubscriberInformation authenticatingSubscriberInformation in AuthenticationDatabase.Instance.GetAuthenticatingClients())
            {
                AuthenticationDatabase.Instance.RequestDisconnection(authenticatingSubscriberInformation.IpAddress, authenticatingSubscriberInformation.NetworkComponentType.ToString());
            }
        }

        private void OnAuthenticationDatabaseUpdated(object sender, EventArgs e)
        {
            UpdateClientList();
        }

        private void OnBeginShutdown(object sender, EventArgs e)
        {
            // Disconnect requests run on a background task rather than on the thread raising
            // shutdown. Exceptions are logged, and the thread's debug name is cleared even on
            // failure.
            Task.Run(() =>
            {
                try
                {
                    ThreadManager.AddAndSetDebugName("ServerToClientConnectivity Client Disconnect");
                    foreach (AuthenticatingSubscriberInformation authenticatingSubscriberInformation in AuthenticationDatabase.Instance.GetAuthenticatingClients())
                    {
                        AuthenticationDatabase.Instance.RequestDisconnection(authenticatingSubscriberInformation.IpAddress, authenticatingSubscriberInformation.NetworkComponentType.ToString());
                    }
                }
                catch (Exception ex)
                {
                    MyTraceSource.TraceEvent(TraceEventType.Error, 0, "OnBeginShutdown: exception {0}", ex);
                }
                finally
                {
                    ThreadManager.ClearDebugName();
                }
            });
        }
        #endregion
    }
}
