/*
 * Keeps an observable list of remote machine view models in step with the machine data reported by
 * a connection-data child, and sends connection commands through a second input child. Each data
 * change adds, rebuilds or refreshes entries matched by IP address string, and then drops entries
 * whose address is no longer reported. Afterwards it recomputes whether the connected remote
 * server is waiting for a password. Once a password has been sent, that recomputation is held off
 * for a fixed number of data updates. Row commands, password entry and disconnect requests all end
 * in SendCommand.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using AttachedCommandBehavior;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.UIFramework.Connectivity;

namespace PRIRORA.UIFramework.Assigner
{
    public class RemoteConnectionsViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private static readonly SeverityTraceSource TraceSource =
            new SeverityTraceSource("RemoteConnectionsVM", SourceLevels.Warning);

        public RemoteConnectionsViewModel()
        {
            CurrentList = new ObservableCollection<RemoteMachineViewModel>();

            // The children must exist before the data-changed handler is attached, because the
            // handler reads ConnectionData and sends through ConnectionInput.
            AddChildren(
                ConnectionData = new RemoteConnectionDataViewModel(),
                ConnectionInput = new ConnectionDataInputViewModel());
            ClearMachineList();

            ConnectionData.ConnectionDataChanged += OnConnectionDataChanged;

            // Every machine row shares this one command, and its parameter chooses what is sent.
            _reactivateToolCommand = new SimpleCommand {ExecuteDelegate = OnConnectToMachine};
        }

        public RemoteConnectionDataViewModel ConnectionData { get; }
        public ConnectionDataInputViewModel ConnectionInput { get; }
        public EventHandler RemoteServerRequiresPasswordChanged;

        public bool RemoteServerRequiresPassword
        {
            get { return _remoteServerRequiresPassword; }
            private set
            {
                if (value == _remoteServerRequiresPassword)
                    return;

                _remoteServerRequiresPassword = value;
                var copy = RemoteServerRequiresPasswordChanged;
                copy?.Invoke(this, EventArgs.Empty);
            }
        }

        public ObservableCollection<RemoteMachineViewModel> CurrentList
        {
            get { return _machineList; }
            set
            {
                _machineList = value;
                OnPropertyChanged("CurrentList");
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            // Pairs each child with the key string under which the scope builds its assigner
            // control.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                {ConnectionData, "RemoteConnections"},
                {ConnectionInput, "ConnectionCommandInput"}
            });
        }

        /// <summary>
        /// With 15, after a password is set the next 15 data updates leave
        /// RemoteServerRequiresPassword false, and the 16th recomputes it.
        /// </summary>
        private const int CurrentCycles = 15; // Wait 15 updates to see if password still being asked.
        private int _counter;
        private string _localIpAddress; //only used to exclude storing the local user as well as master
        private ObservableCollection<RemoteMachineViewModel> _machineList;

        private bool _remoteServerRequiresPassword;
        private readonly ICommand _reactivateToolCommand;

        public void LocalIpAddressChanged(string newIpAddress)
        {
            _localIpAddress = newIpAddress;
        }

        public void ClearMachineList()
        {
            // Passes DisconnectFromServer to UpdateUI with false instead of calling it directly.
            UpdateUI(DisconnectFromServer, false);
        }

        private void OnConnectionDataChanged(object sender, EventArgs e)
        {
            try
            {
                // Null entries are dropped first; this filtered list is also used for the removal
                // step below.
                var dataList = ConnectionData.ConnectionDataList.WhereNotNull().ToList();

                foreach (var machine in dataList)
                {
                    if (!Equals(machine.IpAddress, _localIpAddress))
                    {
                        TraceSource.TraceEvent(TraceEventType.Information, 0,
                            "OnConnectionDataChanged: processing machine {0}",
                            machine);

                        // Built before the list is searched so it can be compared with the
                        // existing row, but it is only added when there is no existing row.
                        var vmFromData = CreateVmData(machine);
                        if (vmFromData == null)
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0,
                                $"OnConnectionDataChanged: Failed to create VM from data [{machine}]");
                        }
                        else
                        {
                            var existingVm = CurrentList.FirstOrDefault(
                                s => s.IpAddressStr == machine.IpAddress);

                            // Rows are matched by IP address string, so a machine whose address
                            // changes shows up as a removal plus an addition.
                            if (existingVm == null)
                            {
                                CurrentList.Add(vmFromData);
                                TraceSource.TraceEvent(TraceEventType.Information, 0,
                                    "OnConnectionDataChanged: Adding machine {0} {1}",
                                    vmFromData.IpAddressStr,
                                    vmFromData.Name);
                            }
                            else if (!existingVm.Equals(vmFromData))
                            {
                                //update filled in properties
                                CurrentList.Remove(existingVm);
                                // Builds a second view model from the same data rather than adding
                                // vmFromData.
                                CurrentList.Add(CreateVmData(machine));
                                TraceSource.TraceEvent(TraceEventType.Information, 0,
                                    "OnConnectionDataChanged: updating machine {0} of type {1}",
                                    existingVm.IpAddressStr,
                                    existingVm.GetType());
                            }
                            else
                            {
                                // Data unchanged: only the permission flag is refreshed, because
                                // it also depends on which server is connected now.
                                existingVm.CommandsAllowed = CommandsPermittedByServerState(machine);
                            }
                        }
                    }
                }

                // Snapshot, so the observable list is not modified while it is being enumerated.
                var currentList = new List<RemoteMachineViewModel>(CurrentList);
                var noLongerListedMachines = new List<RemoteMachineViewModel>();
                if (currentList.Any())
                    noLongerListedMachines =
                        currentList.Where(current => !dataList.Exists(data => data.IpAddress == current.IpAddressStr))
                            .ToList();

                foreach (var machine in noLongerListedMachines)
                {
                    CurrentList.Remove(machine);
                    TraceSource.TraceEvent(TraceEventType.Information, 0,
                        "OnConnectionDataChanged: removed machine {0} of type {1}",
                        machine.IpAddressStr,
                        machine.GetType());
                }

                // Runs last, after the list has been reconciled, and counts down the post-password
                // hold.
                RefreshServerConnectedState();
            }
            catch (Exception ex)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "OnConnectionDataChanged: Error updating was {0}", ex);
                // Errors are always traced; they are rethrown only when the process is set to
                // terminate on unhandled exceptions.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                    throw;
            }
        }

        private void RefreshServerConnectedState()
        {
            // Each call during the hold only decrements the counter, so the flag keeps the false
            // value set in SetPasswordForRemoteServer.
            if (_counter > 0)
            {
                --_counter;
                return;
            }

            RemoteServerRequiresPassword = ConnectionData.ConnectedToRemoteServer
                                           && ConnectionData.CurrentRemoteServer.AwaitingPassword;
        }

        public void SetPasswordForRemoteServer(string password)
        {
            // Only sends a non-blank password to a connected server; either way the prompt is
            // cleared and the hold is restarted.
            if (ConnectionData.ConnectedToRemoteServer && !string.IsNullOrWhiteSpace(password))
            {
                var commandData = new RemoteServerCommandData(ConnectionData.CurrentRemoteServer,
                    ServerConnectivityCommand.AttachToConsole, "")
                {
                    ConnectionPassword = password
                };
                SendCommand(commandData);
            }

            RemoteServerRequiresPassword = false;
            _counter = CurrentCycles;
        }

        public void DisconnectCurrentRemoteServer()
        {
            if (ConnectionData.ConnectedToRemoteServer)
                SendCommand(new RemoteServerCommandData(ConnectionData.CurrentRemoteServer,
                    ServerConnectivityCommand.Disconnect, ""));
        }

        private RemoteMachineViewModel CreateVmData(RemoteMachineData machine)
        {
            // Data without a name or status info yields null, which the caller logs and skips.
            if (machine.Name == null || machine.Statusinfo == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0,
                    "CreateVmData: Cannot create view model using machine data with null name or status info.");
                return null;
            }

            var viewModel = new RemoteMachineViewModel(machine, _reactivateToolCommand)
            {
                CommandsAllowed = CommandsPermittedByServerState(machine)
            };

            TraceSource.TraceEvent(TraceEventType.Information, 0, "CreateVmData with {0}", viewModel.GetType());
            return viewModel;
        }

        /// <summary>
        /// Non-server machines always allow commands; a server with no commands never does.
        /// Otherwise, while some server is connected, only that server's row is enabled; for
        /// example, servers A and B with A connected gives A true and B false.
        /// </summary>
        private bool CommandsPermittedByServerState(RemoteMachineData machine)
        {
            var server = machine as RemoteServerData;
            if (server != null)
            {
                if (server.Commands.Count == 0)
                    return false;

                return !ConnectionData.ConnectedToRemoteServer
                       || server.IpAddress == ConnectionData.CurrentRemoteServer.IpAddress;
            }

            return true;
        }

        private void OnConnectToMachine(object parameter)
        {
            // Parameters that are not connection command view models are ignored.
            var command = parameter as ConnectionCommandViewModel;
            if (command != null)
                SendCommand(command.CommandData);
        }

        private void SendCommand(RemoteMachineCommandData commandData)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "SendCommand {0}", commandData);
            // Every outgoing command is wrapped in value event args and handed to ConnectionInput.
            var eventArgs = new RemoteMachineCommandValueEventArgs(commandData);
            ConnectionInput.SendConnectionData(eventArgs);
        }

        private void DisconnectFromServer()
        {
            // Assigns a new collection instead of clearing the old one, so CurrentList raises a
            // property change and views rebind.
            CurrentList = new ObservableCollection<RemoteMachineViewModel>();
        }
    }
}
