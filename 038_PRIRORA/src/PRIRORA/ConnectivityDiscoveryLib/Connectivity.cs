/*
 * Acts as a singleton hub for connectivity state. It accepts exactly one ConnectivitySetter and
 * forwards that setter's mode and active-connection changes into assigner functions and
 * NetworkConnectionManager, then re-raises them as its own events. Callers read Mode and
 * ConnectionActive from the setter and request changes through it, so the state held here changes
 * only when the setter raises events. Init registers interpreter commands for showing and
 * switching the mode. A derived assigner function passes remote-machine command inputs to a
 * supplied action.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.CmdInterp;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkConnectedClientManagerLib;
using PRIRORA.NetworkConnectionManagerLib;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.TempestUtils;
using PRIRORA.UtilsLib;


namespace PRIRORA.ConnectivityDiscoveryLib
{
    public class Connectivity : Singleton<Connectivity>
    {
        public Connectivity()
        {
            if (NetworkDatabase.Instance.ComponentType != NetworkComponentType.ENTRANCE)
            {
                var x = NetworkDatabase.Instance.ComponentType;
            }
        }
        public const int ConnectivityMajorVersion = 7;
        public const int ConnectivityMinorVersion = 0;

        public event EventHandler<ConnectivitySetter.ConnectivityModeChangedEventArgs> ConnectivityModeChanged;
        public event EventHandler<ConnectivitySetter.ActiveConnectionStateEventArgs> ActiveConnectionChanged;

        /// <summary>
        /// Call Init before any setter raises events: the restore handlers assert that both
        /// assigner functions already exist. The functions start at mode MAIN and at false for
        /// active connection.
        /// </summary>
        public void Init()
        {
            NetworkConnectionManager.Instance.ClearSurfaceId();
            m_connectivityMode = new ConnectivityModeGenericFunction("ConnectivityMode", AssignerRegularity.ON_CHANGE, 0, 0, new EnumValueEventArgs<ConnectivityMode>(ConnectivityMode.MAIN));
            m_activeConnections = new ConnectivityAssignerFunction("ConnectionActive", AssignerRegularity.ON_CHANGE, 0, 0, DisplayAs.Boolean, new BoolValueEventArgs(false));
            NetworkMode = new ClientNetworkMode();

            AllocateRegistry();

        }

        public ClientNetworkMode NetworkMode { get; private set; }

        /// <summary>
        /// Only the first setter is kept, and its two events are subscribed here. A second call
        /// throws InvalidOperationException, even if it passes the same setter.
        /// </summary>
        public void AddConnectivitySetter(ConnectivitySetter setter)
        {
            if (m_setter == null)
            {
                m_setter = setter;
                m_setter.ConnectivityModeChanged += RestoreModeFromSetter;
                m_setter.ActiveConnectionChanged += RestoreActiveConnectionsFromSetter;
            }
            else
            {
                throw new InvalidOperationException("AddConnectivitySetter: cannot add more than one ConnectivitySetter!");
            }
        }

        /// <summary>
        /// Pushes the new mode to NetworkConnectionManager before subscribers see
        /// ConnectivityModeChanged.
        /// </summary>
        private void SetModeFromSetter(ConnectivitySetter.ConnectivityModeChangedEventArgs e)
        {
            NetworkConnectionManager.Instance.SetConnectivityMode(e.ConnectivityMode);
            ConnectivityModeChanged?.Invoke(this, e);
        }

        private void SetActiveConnections(ConnectivitySetter.ActiveConnectionStateEventArgs e)
        {
            ActiveConnectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Updates the assigner function's CurrentMode first, then propagates the mode and raises
        /// the public event.
        /// </summary>
        private void RestoreModeFromSetter(object sender, ConnectivitySetter.ConnectivityModeChangedEventArgs e)
        {
            PriroraAssert.Assert(m_connectivityMode != null);
            m_connectivityMode.CurrentMode = e.ConnectivityMode;
            SetModeFromSetter(e);
        }

        /// <summary>
        /// Sends the new boolean state to the displays through the assigner function before raising
        /// ActiveConnectionChanged.
        /// </summary>
        private void RestoreActiveConnectionsFromSetter(object sender, ConnectivitySetter.ActiveConnectionStateEventArgs e)
        {
            PriroraAssert.Assert(m_activeConnections != null);
            m_activeConnections.SendToDisplays(BoolValueEventArgs.GetBoolValueEventArgs(e.ActiveConnection));
            SetActiveConnections(e);
        }

        /// <summary>
        /// With no setter attached, Mode reports MAIN and ConnectionActive reports false.
        /// </summary>
        public ConnectivityMode Mode => m_setter?.Mode ?? ConnectivityMode.MAIN;

        public bool ConnectionActive => (m_setter != null) && m_setter.ActiveConnection;

        /// <summary>
        /// Only delegates to the setter and does nothing if none is attached. Local state and
        /// events follow only when the setter raises its events.
        /// </summary>
        public void SetMode(ConnectivityMode newMode)
        {
            m_setter?.SetMode(newMode);
        }

        /// <summary>
        /// Registers the commands Connectivity, then Mode, then SetMain, SetRemote and Show in the
        /// command interpreter.
        /// </summary>
        private void AllocateRegistry()
        {
            var connectivity = new CmdLevel("Mode", "Connectivity Mode Diagnostics");
            var setMain = new Cmd("SetMain", "Set the mode to Main.", PersistSelect);
            connectivity.AddCmd(setMain);
            var setRemote = new Cmd("SetRemote", "Set the mode to Rmote.", SetRemote);
            connectivity.AddCmd(setRemote);
            var getMode = new Cmd("Show", "Show the current connectivity mode.", DisplayMode);
            connectivity.AddCmd(getMode);
            Interp.Instance.FindOrAddLevel("Connectivity", "Connectivity commands.").AddCmd(connectivity);
        }

        private void DisplayMode()
        {
            Console.WriteLine($"Mode is currently {Mode}.");
        }

        private void SetRemote()
        {
            SetMode(ConnectivityMode.Remote);
        }

        /// <summary>
        /// Handles the SetMain command by requesting MAIN mode.
        /// </summary>
        private void PersistSelect()
        {
            SetMode(ConnectivityMode.MAIN);
        }

        ConnectivitySetter m_setter;
        private ConnectivityModeGenericFunction m_connectivityMode;
        private ConnectivityAssignerFunction m_activeConnections;
    }

    /// <summary>
    /// Assigner function that reacts to command inputs by calling a supplied action.
    /// </summary>
    public class ConnectivityCommandAssignerFunction : ConnectivityAssignerFunction
    {
        private readonly Action<RemoteMachineCommandValueEventArgs> m_connectivityAction;

        public ConnectivityCommandAssignerFunction(string name, AssignerRegularity regularity, int regular, int index, Action<RemoteMachineCommandValueEventArgs> connectivityAction) : base(name, regularity, regular, index)
        {
            m_connectivityAction = connectivityAction;
        }
        

        /// <summary>
        /// Ignores every input that is not a RemoteMachineCommandValueEventArgs or whose
        /// CommandData is null. A null action also makes matching inputs do nothing.
        /// </summary>
        protected override void Input(ValueEventArgs e)
        {
            if (e is RemoteMachineCommandValueEventArgs connectivityCommandValueEventArgs && connectivityCommandValueEventArgs.CommandData != null)
            {
                
                m_connectivityAction?.Invoke(connectivityCommandValueEventArgs);
            }
        }
    }
}
