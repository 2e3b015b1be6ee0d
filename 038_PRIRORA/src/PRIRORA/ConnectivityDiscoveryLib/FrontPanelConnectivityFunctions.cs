using System;

using System.Diagnostics;

using System.Threading;

using PRIRORA.DraneNo;

using PRIRORA.NetworkDatabaseLib;

using PRIRORA.NetworkTypes;

using PRIRORA.RalneRen.Platform.SettingsViewer;

using PRIRORA.StatusBarLib;

using PRIRORA.TempestUtils;

using PRIRORA.UtilsLib;

using PRIRORA.UtilsLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    using AssignerClient = PRIRORA.DraneNo.AssignerClient;

    /// <summary>
    /// The front-panel Main and Remote switches select Local or Preview mode, and their LEDs and
    /// validity follow that mode.
    /// </summary>
    public class
        FrontPanelConnectivityFunctions : ConnectivitySetter
    {
        private const string MainFunctionName = "Connectivity Main";
        private const string RemoteFunctionName = "Connectivity Remote";
        private ConnectivitySwitchAssignerFunction mainFunction;
        private ConnectivitySwitchAssignerFunction remoteFunction;
        private readonly ClientToServerConnectivity serverConnectivity;
        private readonly object modeChangeLock = new object();

        /// <summary>
        /// The base starts in Local, and the N5 physical model starts in Preview. Mode is assigned
        /// directly, not through SetMode, so no connect or disconnect command is sent at
        /// construction.
        /// </summary>
        public FrontPanelConnectivityFunctions(AssignerClient assignerClient) : base(ConnectivityMode.Local, false)
        {
            serverConnectivity = new ClientToServerConnectivity();
            ActiveConnection = false;
            // Must run before UpdateLeds and the validity updates, which dereference mainFunction
            // and remoteFunction.
            CreateFunctions();
            assignerClient.ConnectionChanged += OnAssignerClientConnectionChanged;
            Mode = PhysicalModelSettingViewer.TheSettingsViewer.CurrentPhysicalModelViewer.GetValue() == PhysicalModel.N5
                ? ConnectivityMode.Preview
                : ConnectivityMode.Local;
            UpdateLeds(Mode);
            UpdateRemoteValidity(Mode);
            UpdateMainValidity(Mode);

            UtilsLib.Singleton<Connectivity>.Instance.NetworkMode.ModeChanged += OnNetworkModeChanged;
        }

        private static readonly Severity.SeverityTraceSource Trace =
            new Severity.SeverityTraceSource("FrontPanelConnectivityFunctions", SourceLevels.Information);
        public ClientToServerConnectivity ServerConnectivity => serverConnectivity;

        public override void SetMode(ConnectivityMode newMode)
        {
            const string changeMsg = "SetMode: ConnectivityMode change to {0}";
            const string busyMsg = "SetMode: cannot change to {0}, as mode change in progress";
            const string finishedMsg = "ReconnectFromMode: finished changeover to {0} in {1}";

            var locked = false;
            // Returns immediately. A request that arrives while another change holds the lock is
            // dropped and logged, not queued.
            Monitor.TryEnter(modeChangeLock, ref locked);

            if (locked)
            {
                if (newMode != Mode)
                {
                    var tickCountAtStart = Environment.TickCount;
                    Trace.TraceEvent(TraceEventType.Information, 0, changeMsg, newMode);

                    // Marked inactive before the command. OnLocalServerConnectionChanged sets it
                    // true again only when the server reports a connection.
                    ActiveConnection = false;
                    UpdateLeds(newMode);
                    UpdateRemoteValidity(newMode);
                    UpdateMainValidity(newMode);

                    // Mode is set before the command runs, so if the command throws, Mode keeps
                    // the new value and the exception is only logged.
                    Mode = newMode;

                    try
                    {
                        if (newMode == ConnectivityMode.Local)
                        {
                            StatusBar.SendMessage(new StatusMsgEventArgs("Connecting to local server, please wait."));
                            ServerConnectivity.DoServerConnectionCommand(ServerConnectivityCommand
                                .ConnectToLocalServer);
                        }
                        else
                        {
                            StatusBar.SendMessage(new StatusMsgEventArgs("Now disconnected from local server."));
                            ServerConnectivity.DoServerConnectionCommand(ServerConnectivityCommand.DisconnectLocalServer);
                        }
                    }
                    catch (Exception e)
                    {
                        Trace.TraceEvent(TraceEventType.Error, 0, "ReconnectFromMode exception {0}", e);
                    }

                    // Elapsed milliseconds. In the default unchecked context, the subtraction
                    // survives TickCount wrapping: start 2147483600 and end -2147483596 give 100.
                    Trace.TraceEvent(TraceEventType.Verbose, 0, finishedMsg, newMode, Environment.TickCount - tickCountAtStart);
                }

                Monitor.Exit(modeChangeLock);
            }
            else
            {
                Trace.TraceEvent(TraceEventType.Error, 0, busyMsg, newMode);
            }
        }

        private void OnAssignerClientConnectionChanged(object sender, AssignerClient.ConnectionChangedEventArgs e)
        {
            const string connectionMsg = "OnAssignerClientConnectionChanged: server '{0}' connected '{1}'";
            Trace.TraceEvent(TraceEventType.Verbose, 0, connectionMsg, e.Address, e.Connected);
            OnLocalServerConnectionChanged(e.Connected);
        }

        private void CreateFunctions()
        {
            mainFunction = new ConnectivitySwitchAssignerFunction
            (MainFunctionName, AssignerRegularity.RegularOne, 0, 0, OnMainSwitch);

            remoteFunction = new ConnectivitySwitchAssignerFunction
            (RemoteFunctionName, AssignerRegularity.RegularOne, 0, 0, OnRemoteSwitch);

            UpdateLeds(Mode);
            UpdateRemoteValidity(Mode);
            UpdateMainValidity(Mode);
        }

        private void OnMainSwitch(SwitchValueEventArgs switchArgs)
        {
            // Mode changes on release (Up) only.
            if (switchArgs.SwitchValue == SwitchEventType.Up) { SetMode(ConnectivityMode.Local); }
        }

        private void OnRemoteSwitch(SwitchValueEventArgs switchArgs)
        {
            if (switchArgs.SwitchValue == SwitchEventType.Up) { SetMode(ConnectivityMode.Preview); }
        }

        private void OnLocalServerConnectionChanged(bool connected)
        {
            //
            // Called when we actually connect or disconnect with local server.
            //
            if (!ActiveConnection & connected)
            {
                // The status message appears only on the transition from inactive to connected, so
                // repeated connect reports do not repeat it. Any disconnect report clears the
                // flag.
                ActiveConnection = true;
                StatusBar.SendMessage(new StatusMsgEventArgs("Connected to server OK."));
            }
            else
            {
                ActiveConnection = false;
            }
        }

        private void UpdateLeds(ConnectivityMode mode)
        {
            mainFunction.SendToDisplays(mode == ConnectivityMode.Local ? LedValueEventArgs.On : LedValueEventArgs.Off);
            remoteFunction.SendToDisplays(mode == ConnectivityMode.Preview ? LedValueEventArgs.On : LedValueEventArgs.Off);
        }

        private void UpdateRemoteValidity(ConnectivityMode mode)
        {
            var validity = InputValidity.Disable;

            // In a multi-FPP system both switches stay disabled. Otherwise only the switch leading
            // to the other mode is enabled; for example, in Local only Remote is enabled.
            if (!NetworkGroupManager.Instance.PartOfMultiFppSystem())
                validity = mode == ConnectivityMode.Local ? InputValidity.Enable : InputValidity.Disable;

            remoteFunction.SetInputValidity(validity);
        }

        private void UpdateMainValidity(ConnectivityMode mode)
        {
            var validity = InputValidity.Disable;

            if (!NetworkGroupManager.Instance.PartOfMultiFppSystem())
                validity = mode == ConnectivityMode.Preview ? InputValidity.Enable : InputValidity.Disable;

            mainFunction.SetInputValidity(validity);
        }
        /// <summary>
        /// Only Main follows the network mode: Server disables it and any other mode enables it.
        /// This overrides UpdateMainValidity, even in a multi-FPP system, until the next mode
        /// update.
        /// </summary>
        private void OnNetworkModeChanged(object sender, AppNetworkModeValueEventArgs e)
        {
            var validity = InputValidity.Enable;

            if (e.Mode == AppNetworkMode.Server)
                validity = InputValidity.Disable;

            mainFunction.SetInputValidity(validity);
        }
    }
}
