using System;

using System.Diagnostics;

using System.ServiceModel;


using System.Threading.Tasks;

using PRIRORA.AssignerLib;

using PRIRORA.AssignerLib.FunctionViewer;

using PRIRORA.AssignerNetworked;

using PRIRORA.NetworkAuthentication;

using PRIRORA.NetworkServiceManagerLib;

using PRIRORA.NetworkTypes;

using PRIRORA.RalneRen.Platform.SettingsViewer;

using PRIRORA.TempestUtils;

using PRIRORA.UtilsLib;

using PRIRORA.UtilsLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using Assigner = PRIRORA.AssignerLib.Assigner;

    /// <summary>
    /// Server-side connectivity functions: the password text, the hide switch and, on a sim
    /// controller, the name service.
    /// </summary>
    public class AudioServerConnectivityFunctions
    {
        public const string ServerPasswdFuncName = "Connectivity Server Password";
        public const string ConnModeFuncName = "Connectivity Mode";
        public const string ConnectivityHideFuncName = "Connectivity Hide";
        /// <summary>
        /// Evaluated once per instance. It decides whether the name service exists and whether
        /// front-panel connection changes are followed at all.
        /// </summary>
        private readonly bool isSimController = UtilsLib.ProcessUtil.IsInDevelopmentMode || TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole;

        /// <summary>
        /// Captures the owner and the connection so the status update can run on a pool thread
        /// through Task.Run.
        /// </summary>
        private sealed class LocalFpStatusUpdate
        {
            public AudioServerConnectivityFunctions owner;
            public ClientConnectionData connection;

            internal void Run() { owner.UpdateLocalFpStatus(connection); }
        }

        private TextAssignerFunction passwordFunction;
        private EventSwitchAssignerFunction hideFunction;
        private readonly ServerToClientConnectivity serverConnectivity;

        private static readonly Severity.SeverityTraceSource Trace = new Severity.SeverityTraceSource(
            "AudioServerConnectivityFunctions", SourceLevels.Warning);

        private bool localFpConnected;
        private ServerNameService nameService;
        private readonly object statusLock = new object();

        public AudioServerConnectivityFunctions()
        {
            serverConnectivity = new ServerToClientConnectivity();
            if (isSimController)
            {
                // The explicit cast throws InvalidCastException if TheAssigner is not a
                // ConnectedAssigner.
                NameService = new ServerNameService(ApplicationClassCode.SimController, 0);
                ((ConnectedAssigner)Assigner.TheAssigner).Service.ConnectionChanged += OnAssignerServiceConnectionChanged;
            }

            // Sets passwordFunction and hideFunction. OnPasswordChanged and UpdateHideDisplay
            // dereference them.
            CreateFunctions();

            //meters functions needs to be instantiated in Merc (that FP will subscribe to)
            _ = new MeterDestinations();
        }

        public ServerNameService NameService
        {
            get => nameService;
            private set => nameService = value;
        }

        /// <summary>
        /// Does nothing unless the constructor created NameService. OnCurrentModelChanged is called
        /// once directly so the service starts with the current model instead of waiting for the
        /// first change.
        /// </summary>
        public void InitNameService()
        {
            if (NameService != null)
            {
                SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.ValueChanged += OnCurrentModelChanged;
                OnCurrentModelChanged(null, null);

                NameService.CurrentVersionString = UtilsLib.ProcessUtil.ExecutableFileVersion;

                // Opened over NetTcp with security mode None.
                var managedService = new SingletonManagedService<IServerNameService>(NameService,
                    new[] { new NetTcpBinding { Security = { Mode = SecurityMode.None } } }, null);
                managedService.OpenService();
            }
        }

        private void OnAssignerServiceConnectionChanged(object sender, ConnectionEventArgs e)
        {
            const string msgMask = "OnAssignerServiceConnectionChanged with {0}";
            var statusUpdate = new LocalFpStatusUpdate
            {
                owner = this, connection = (e.Connection as ClientConnectionData)
            };

            Trace.TraceEvent(TraceEventType.Information, 0, msgMask, statusUpdate.connection);
            // Work is moved off the event thread. If e.Connection is not ClientConnectionData,
            // connection is null. UpdateLocalFpStatus then throws, and its catch block logs the
            // exception.
            Task.Run(statusUpdate.Run);
        }

        private void OnPasswordChanged(string password)
        {
            AuthenticationDatabase.Instance.Password = password;
            // Sends back the value the database now holds, not the raw input, so displays show
            // what was stored.
            passwordFunction.SendValue(AuthenticationDatabase.Instance.Password);
        }

        private void UpdateLocalFpStatus(ClientConnectionData connection)
        {
            const string statusMsg = "UpdateLocalFpStatus: local FP is now {0}";
            const string exceptionMsg = "UpdateLocalFpStatus: Exception: {0}";

            try
            {
                ThreadManager.AddAndSetDebugName("UpdateLocalFpStatus");

                // Serialises concurrent status tasks so localFpConnected and the remote-access
                // state change together.
                lock (statusLock)
                {
                    // Only the local front panel's connection affects the flag; other clients are
                    // ignored.
                    if (connection.IsLocalFrontPanel)
                    {
                        localFpConnected = connection.ClientStatus == ClientConnectionStatus.Connected;
                        Trace.TraceEvent(TraceEventType.Information, 0, statusMsg, localFpConnected ? "Connected" : "Disconnected");
                        UpdateRemoteConnectionsAllowed();
                    }
                }
            }
            catch (Exception e)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, exceptionMsg, e);
                // Rethrows only when configured to do so; otherwise the exception is logged and
                // dropped.
                if (UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess) { throw; }
            }
            finally { ThreadManager.ClearDebugName(); }
        }

        private void UpdateRemoteConnectionsAllowed()
        {
            if (isSimController && NameService != null)
            {
                // Remote connections are allowed exactly while the local front panel is connected,
                // and HideFromUser is always set to the inverse.
                AuthenticationDatabase.Instance.SetRemoteConnectionsAllowed(localFpConnected);

                NameService.HideFromUser = !AuthenticationDatabase.Instance.RemoteConnectionsAllowed();
                serverConnectivity.UpdateClientList();

                UpdateHideDisplay();
            }
        }

        private void OnHideSwitch(object sender, EventArgs e)
        {
            var switchValue = e as SwitchValueEventArgs;
            // Acts on release (Up) only, so one press-and-release toggles the setting once.
            if (e is SwitchValueEventArgs && switchValue.SwitchValue == SwitchEventType.Up)
            {
                AuthenticationDatabase.Instance.SetRemoteConnectionsAllowed(
                    !AuthenticationDatabase.Instance.RemoteConnectionsAllowed());
                if (NameService != null)
                {
                    NameService.HideFromUser = !AuthenticationDatabase.Instance.RemoteConnectionsAllowed();
                }

                UpdateHideDisplay();
            }
        }

        private void UpdateHideDisplay()
        {
            // The switch is usable only while the local front panel is connected. The LED is on
            // when remote connections are not allowed.
            hideFunction.SetInputValidity(localFpConnected ? InputValidity.Enable : InputValidity.Disable);
            hideFunction.SendToDisplays(AuthenticationDatabase.Instance.RemoteConnectionsAllowed()
                ? LedValueEventArgs.Off
                : LedValueEventArgs.On);
        }

        private void OnCurrentModelChanged(object sender, EventArgs e)
        {
            if (isSimController && NameService != null)
            {
                NameService.CurrentModel = SystemCapabilitiesViewer.TheCapabilitiesViewer.CurrentModel.GetValue();
            }
        }

        private void CreateFunctions()
        {
            passwordFunction = new TextAssignerFunction(ServerPasswdFuncName, AssignerRegularity.RegularOne, 0, 0,
                new TextValueEventArgs(AuthenticationDatabase.Instance.Password), OnPasswordChanged);

            hideFunction = new EventSwitchAssignerFunction(ConnectivityHideFuncName, AssignerRegularity.RegularOne, 0, 0, OnHideSwitch);
        }
    }
}
