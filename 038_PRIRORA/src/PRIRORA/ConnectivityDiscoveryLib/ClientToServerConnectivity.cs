/*
 * Connects connectivity discovery to the front-panel displays. Each discovery change replaces the
 * list of known servers, filters it, builds a display entry with its allowed commands for each
 * server, and sends the whole list to the displays. Commands from the displays come back through a
 * command assigner callback. They run on a background task under a lock and go to connect,
 * disconnect, refresh, local-software or password actions, most of which update the
 * NetworkConnectionManager singleton. Each command that passes the version check is announced to
 * the displays and to PendingServerConnectionChange subscribers before it runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

using PRIRORA.UtilsLib;
using PRIRORA.AssignerLib;
using PRIRORA.StatusBarLib;
using PRIRORA.Severity;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkAuthentication;
using PRIRORA.CmdInterp;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using MsgAssignerArgs = PRIRORA.NetworkTypes.MsgAssignerArgs;

    public class ClientToServerConnectivity
    {
        // List of all available servers.
        private List<ServerConnectionData> _allServerConnectionData = new List<ServerConnectionData>();

        // List of available servers for display.
        private List<RemoteMachineData> _allRemoteServers;

        // Our discovery function.
        private readonly ConnectivityAssignerFunction _serverListFunction;

        // Our running status update function.
        private readonly ConnectivityAssignerFunction _serverConnectionFunction;

        // Lock for connection changes.
        private readonly object _lockChange = new object();

        // Events raised when the status of a server is expected to change.
        public event EventHandler<ServerConnectionChangeValueEventArgs> PendingServerConnectionChange;


        // Constructor.
        public ClientToServerConnectivity()
        {
            // Initialise the network index to be the one configured in NetworkGroupManager.
            NetworkConnectionManager.Instance.SetConnectionIndex(NetworkGroupManager.Instance.GetNetworkIndex());

            // Authentication messages are passed to the displays through the server-list function.
            // Password requests are only traced.
            NetworkAuthenticationClient.Instance.AuthenticationMessageChanged += OnAuthenticationMessageChanged;
            NetworkAuthenticationClient.Instance.PasswordNeeded += OnPasswordNeeded;

            // This subscription is the only path that fills both server lists. Until the first
            // event, _allServerConnectionData is empty and _allRemoteServers is null.
            ConnectivityDiscovery.Instance.ConnectionsChanged += OnDiscoveryConnectionChanged;

            // The object is not kept in a field. Display commands reach this class only through
            // the OnConnectionCommandReceive callback passed here.
            new ConnectivityCommandAssignerFunction(
                "FrontPanelConnectivityCommand",
                AssignerRegularity.OnChange, 0, 0,
                OnConnectionCommandReceive);

            // Carries the rebuilt display list and authentication messages to the displays.
            _serverListFunction = new ConnectivityAssignerFunction(
                "FrontPanelServerList",
                AssignerRegularity.OnChange, 0, 0);

            // Carries the pending-change notices built in NotifyPendingServerConnectionChange.
            _serverConnectionFunction = new ConnectivityAssignerFunction(
                "PendingConnectivityCommand",
                AssignerRegularity.OnChange, 0, 0);

            AddDebugCommands();

            var terminalConnectivity = new TerminalConnectivity();
        }

        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(nameof(ClientToServerConnectivity), SourceLevels.Information);

        private void OnDiscoveryConnectionChanged(object sender, ConnectionListEventArgs e)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnDiscoveryConnectionChanged called with {0} endpoints", e.ConnectionList.Count);

            // OfType keeps only ServerConnectionData entries and drops nulls. The field is given a
            // new list rather than changed in place, so a reader that already holds the old list
            // keeps a consistent snapshot.
            _allServerConnectionData = e.ConnectionList.OfType<ServerConnectionData>().ToList();

            // _allServerConnectionData still holds the unfiltered servers, because command lookups
            // by IP use it rather than the displayed subset.
            var filteredServers = _allServerConnectionData.Where(ServerDisplayFilter.IsValidRemoteServerForDisplay).ToList();

            _allRemoteServers = new List<RemoteMachineData>();
            foreach (var scd in filteredServers)
            {
                _allRemoteServers.Add(CreateRemoteServerData(scd));
            }

            // The full list is sent on every change, not a difference, so each display simply
            // replaces what it shows.
            _serverListFunction.SendToDisplays(new RemoteMachineListValueEventArgs(_allRemoteServers));
        }

        /// <summary>
        /// The steps run in a fixed order: version check, then notification, then dispatch. A
        /// Connect that fails the version check returns before subscribers or displays are told
        /// that anything is pending.
        /// </summary>
        public void DoServerConnectionCommand(ServerConnectivityCommand cmd, ServerConnectionData scd = null, string password = null)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Connectivity command \"{0}\" actioned from GUI", cmd);

            // If trying to connect, we first need to make sure the versions are compatible. If they are not,
            // do not actually attempt to connect and don't invoke the pending connections handlers, just flag
            // up and error message.
            if (cmd == ServerConnectivityCommand.Connect && !ServerDisplayFilter.VersionsCompatible(scd))
            {
                StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Cannot connect - software versions incompatible.",
                    MsgAssignerArgs.StatusMessageDuration.Wait));
                return;
            }

            // An empty string stands for "no particular server", for example when a command's IP
            // matched no discovered entry.
            var scaddr = scd != null ? scd.EndPointIpAddress : "";
            NotifyPendingServerConnectionChange(new ServerConnectionChangeValueEventArgs { ServerIpAddress = scaddr, Command = cmd });

            // The "Disconnect" button built in CreateRemoteServerData sends Refresh, so it lands
            // here. ResetConnection does not remove the discovery entry, unlike the Disconnect
            // branch.
            if (cmd == ServerConnectivityCommand.Refresh)
                ResetConnection();
            else if (cmd == ServerConnectivityCommand.Disconnect)
                DisconnectFromServer(scd);
            else if (cmd == ServerConnectivityCommand.LocalSoftware)
                UseLocalSoftware();
            else if (cmd == ServerConnectivityCommand.Connect)
                ConnectToRemote(scd);
            else if (cmd == ServerConnectivityCommand.ServerPassword)
                SetRemotePassword(scd, password);
            else
                TraceSource.TraceEvent(TraceEventType.Error, 0, "DoServerConnectionCommand: Can't handle server command {0}", cmd);
        }

        // Handler for connection command (connect/disconnect/refresh).
        private void OnConnectionCommandReceive(RemoteMachineCommandValueEventArgs e)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnConnectionCommandReceive: {0}", e.CommandData);

            RemoteMachineCommandData cmdData = e.CommandData;

            // Only RemoteServerCommandData is acted on. Any other command type is traced above and
            // then ignored.
            if (cmdData is RemoteServerCommandData localData)
            { // To avoid deadlock, don't actually disconnect when called on handler's thread.
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("OnConnectionCommandReceive");
                        // TryEnter without a timeout returns at once. A command that arrives while
                        // another one holds _lockChange is dropped, not queued.
                        if( Monitor.TryEnter(_lockChange))
                        {
                            try
                            {
                                // Looks up the command's IP in the latest discovery snapshot. When
                                // nothing matches, scd is null and each branch handles that in its
                                // own way.
                                var scd = _allServerConnectionData.FirstOrDefault(s => s.EndPointIpAddress == e.CommandData.MachineIpAddress);

                                DoServerConnectionCommand(localData.ConnectionCommand, scd, localData.ConnectionPassword);
                            }
                            finally
                            {
                                Monitor.Exit(_lockChange);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The task is never awaited, so failures here, such as a bad server
                        // address, are only traced.
                        TraceSource.TraceEvent(TraceEventType.Error, 0, "OnConnectionCommandReceive failed with: {0}", ex);
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }

                });
            }
        }
        /// <summary>
        /// Gives each display entry one command at most. A connected server gets a "Disconnect"
        /// labelled Refresh. A server that is not connected gets Connect only if its version is
        /// compatible and its status is not KnownOnly. In every other case the command list is
        /// empty.
        /// </summary>
        RemoteMachineData CreateRemoteServerData(ServerConnectionData connectionData)
        {
            var remoteServer = new RemoteServerData
            {
                IpAddress = connectionData.EndPointIpAddress,
                NetworkComponentType = connectionData.EndpointNetworkComponentType,

                ModelName = connectionData.ServerModel.ToString(),
                Statusinfo = ServerConnectionDataEx.ServerStatusDescription(connectionData.ServerStatus),
                Name = connectionData.EndpointUserName,
            };

            List<RemoteMachineCommandData> commands = new List<RemoteMachineCommandData>();
            if (ServerConnectionDataEx.IsConnected(connectionData.ServerStatus))
            {
                remoteServer.Connected = true;
                // True only when the status is AuthenticationRequired and IsConnected also accepts
                // that status.
                remoteServer.AwaitingPassword = (connectionData.ServerStatus == ServerConnectionStatus.AuthenticationRequired);
                commands.Add(
                    new RemoteServerCommandData(remoteServer, ServerConnectivityCommand.Refresh,
                        "Disconnect"));
            }
            else
            {
                // Uses the same check that DoServerConnectionCommand applies again when Connect
                // arrives.
                if( ServerDisplayFilter.VersionsCompatible( connectionData))
                {
                    if (connectionData.ServerStatus != ServerConnectionStatus.KnownOnly)
                        commands.Add(
                            new RemoteServerCommandData(remoteServer, ServerConnectivityCommand.Connect,
                                "Connect"));
                }
            }

            remoteServer.Commands = commands;

            return remoteServer;
        }

        /// <summary>
        /// Identical to DisconnectFromServer except that the discovery entry is kept. Both the
        /// audio server and the meter data manager component types are set to no machine, and the
        /// surface id is cleared.
        /// </summary>
        void ResetConnection()
        {
            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(ConnectionUtilities.MyAudioServerType());
            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(ConnectionUtilities.MyMeterDataManagerType());
            NetworkConnectionManager.Instance.ClearSurfaceId();
        }

        void DisconnectFromServer(ServerConnectionData scd)
        {
            // A null scd skips only the discovery removal. The connection manager is reset either
            // way.
            if (scd != null)
                ConnectivityDiscovery.Instance.RemoveConnection(scd);

            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(ConnectionUtilities.MyAudioServerType());
            NetworkConnectionManager.Instance.SetNoMachineMachineForComponentType(ConnectionUtilities.MyMeterDataManagerType());
            NetworkConnectionManager.Instance.ClearSurfaceId();
        }

        void UseLocalSoftware()
        {
            // Sets the same connection index as the constructor. The addresses are then cleared,
            // where the other reset paths set "no machine" instead.
            NetworkConnectionManager.Instance.SetConnectionIndex(NetworkGroupManager.Instance.GetNetworkIndex());
            NetworkConnectionManager.Instance.ClearMachineIpAddressForComponentType(ConnectionUtilities.MyAudioServerType());
            NetworkConnectionManager.Instance.ClearMachineIpAddressForComponentType(ConnectionUtilities.MyMeterDataManagerType());
        }

        void ConnectToRemote(ServerConnectionData scd)
        {
            if (scd != null)
            {
                // new Uri throws on an address that is not a valid absolute URI. Only the host
                // part is passed on, so any port or path in Address is dropped.
                var uri = new Uri(scd.Address);

                TraceSource.TraceEvent(TraceEventType.Information, 0, $"ConnectToRemote: Connect to \"{scd.ServerModel}\" version \"{scd.ControlSoftwareVersion}\" IP \"{uri.Host}\"");

                // Update the Clients: AudioClient.
                NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                    ConnectionUtilities.MyAudioServerType(), uri.Host);
                
                // And the MeterDataManager: MeterSystemDistribution.
                NetworkConnectionManager.Instance.SetMachineIpAddressForComponentType(
                    ConnectionUtilities.MyMeterDataManagerType(), uri.Host);
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "DoServerConnectionCommand: Cannot connect to a server with null server connection data.");
            }
        }

        void SetRemotePassword(ServerConnectionData scd, string password)
        {
            // scd is dereferenced without a null check, so callers must pass a discovered server.
            // Enum.TryParse is case-sensitive here, so the component type string must match an
            // enum name exactly.
            if (Enum.TryParse(scd.EndpointNetworkComponentType, out NetworkComponentType componentType))
            {
                if (password != null)
                {
                    // The password is stored per IP and component type. A later call for the same
                    // pair replaces the stored value.
                    NetworkAuthenticationClient.Instance.AddOrReplacePassword(scd.EndPointIpAddress, componentType, password);
                }
                else
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "SetRemotePassword failed as the password was null.");
                }
            }
            else
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "SetRemotePassword failed due to unknown NetworkComponentType '" + scd.EndpointNetworkComponentType + "'");
            }
        }

        private void OnAuthenticationMessageChanged(object sender, MsgEventArgs e)
        {
            _serverListFunction.AllSendMessage(e);
        }

        private void OnPasswordNeeded(object sender, PasswordNeededEventArgs e)
        {
            TraceSource.TraceEvent(TraceEventType.Verbose, 0, "OnPasswordNeeded called for " + e.IpAddress);
        }

        // Tell subscribers that the connection is pending.
        private void NotifyPendingServerConnectionChange(ServerConnectionChangeValueEventArgs e)
        {
            // Displays are told first and in-process subscribers second, both on the caller's
            // thread.
            _serverConnectionFunction.SendToDisplays(e);
            PendingServerConnectionChange?.Invoke(this, e);
        }

        // Add our debug commands.
        private void AddDebugCommands()
        {
            var cmds = new CmdLevel("FrontPanel", "FrontPanel Connectivity UI debug.");
            cmds.AddCmd(new Cmd("ShowAllCons", "Show all the AudioServers the UI knows about", ShowCons));
            cmds.AddCmd(new Cmd("ShowDisplayCons", "Show all the AudioServers the UI will display", ShowDisplayCons));
            // FindOrAddLevel reuses an existing "Connectivity" level, so "FrontPanel" sits beside
            // any other connectivity commands.
            Singleton<Interp>.Instance.FindOrAddLevel("Connectivity", "Connectivity commands.").AddCmd(cmds);
        }

        // Debug - Dump all our AudioServers to the console.
        private void ShowCons()
        {
            Console.WriteLine("All available connections:");
            Console.WriteLine();
            // Empty before the first discovery change.
            foreach (var scd in _allServerConnectionData)
            {
                // Each server prints itself with the given indent. The blank line separates the
                // multi-line entries.
                scd.Show("    ");
                Console.WriteLine();
            }
        }

        // Debug - Dump all our displayable AudioServers to the console.
        private void ShowDisplayCons()
        {
            Console.WriteLine("Displayable connections:");
            Console.WriteLine();
            // Null until the first discovery change.
            foreach (var scd in _allRemoteServers)
            {
                // Each entry is printed through its ToString.
                Console.WriteLine(scd);
            }
        }
    }
}
