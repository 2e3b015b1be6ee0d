using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using System;
using System.Diagnostics;
using PRIRORA.NetworkAuthentication;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.ProjectLib;

namespace PRIRORA.ConnectivityDiscoveryLib
{
    /// <summary>
    /// Class defining the connectivity mode as a GenericFunction to be added
    /// to the overall generation list of functions.
    /// </summary>
    public class ConnectivityModeGenericFunction :
        EnumGenericFunction<ConnectivityMode>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="name">Description of this function, "ConnectivityMode".</param>
        /// <param name="regularity">Operational nature.</param>
        /// <param name="regular">Update interval (20Hz ticks, seems to be ignored anyway!).</param>
        /// <param name="index">Index for ordering in the list.</param>
        /// <param name="initValue">Initial value.</param>
        public ConnectivityModeGenericFunction(string name,
            AssignerRegularity regularity, int regular, int index,
            EnumValueEventArgs<ConnectivityMode> initValue)
            : base(initValue)
        {
            // Registers the assigner under the tags "CMde" and "ConnMode", with no storage and no
            // grouping, so the mode is never persisted or grouped through this function.
            SetFunctions(
                new EnumGenericAssignerFunction<ConnectivityMode>(
                    name, regularity, regular, index, new[] {"CMde", "ConnMode"}, this),
                new NoGenericStorage(this),
                new NoGenericGrouping(this));
        }

        /// <summary>
        /// Current connectivity mode (which is the same as the current value).
        /// </summary>
        public ConnectivityMode CurrentMode
        {
            // Reads straight from the generic function's current value, so this stays in step with
            // anything that sets that value directly.
            get { return CurrentEnumValue.EnumValue; }
            // The false flag is passed through to SetValue unchanged; every assignment builds a
            // fresh event-args object around the new mode.
            set { SetValue(new EnumValueEventArgs<ConnectivityMode>(value), false); }
        }


        /// <summary>
        /// Generation interface to be implemented here - the ConnectivityMode
        /// refresh doesn't touch the hardware so here it is a deliberate no-op.
        /// </summary>
        protected override void UpdateHardware()
        { }
    }


    /// <summary>
    /// ConnectivitySetter and its inheritors (and <seealso cref="Singleton{Connectivity}"/> manage the appearance, maintenance,
    /// local overriding and external communication concerns with setting the <see cref="ConnectivityMode"/>.
    /// 
    /// This base class defines the connectivity from some source to ATSCC
    /// generation (there may be cases where this varies from network to network
    /// and from ATSCC instance to instance!)
    /// 
    /// The concern here is just to give the appearance, so it is merely an
    /// interface class functioning through call-backs. Device-specific
    /// co-operating classes (or none) are needed to set the actual mode,
    /// and manage the connectivity checks and maintenance.
    /// 
    /// When the ConnectivityMode is changed from this class (and only in that
    /// case) ConnectivityModeChanged events are fired. This will mostly 
    /// happen during initialisation, (null -> requested mode) except in the 
    /// case of a network failure which will cause a mode change to Standalone
    /// with an associated event firing.
    /// </summary>
    public abstract class ConnectivitySetter
    {
        /// <summary>
        /// Written by the constructor without raising any event; only the Mode setter raises
        /// ConnectivityModeChanged.
        /// </summary>
        private ConnectivityMode mode;
        private bool connection;

        /// <summary>
        /// Base class constructor, this role deals with the
        /// whole of the inheritance hierarchy, stuffing the core
        /// information into the Connectivity singleton.
        /// </summary>
        /// <param name="mode">Requested connectivity mode.</param>
        /// <param name="connectionActive">Whether there is an active connection to connectivity mode.</param>
        protected ConnectivitySetter(ConnectivityMode mode, bool connectionActive)
        {
            // Fields are assigned directly rather than through the properties, so no event fires
            // during construction, before any listener can subscribe.
            this.mode = mode;
            connection = connectionActive;
            // Registration happens inside the base constructor, before the derived constructor
            // body has run, so the singleton may see a setter whose own fields are not yet set.
            Singleton<Connectivity>.Instance.AddConnectivitySetter(this);
        }

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("ConnectivitySetter", SourceLevels.Information);

        /// <summary>
        /// This class is just about appearance, so nearly all the functionality
        /// is overload-able
        /// </summary>
        /// <param name="newMode">ConnectivityMode to set</param>
        public abstract void SetMode(ConnectivityMode newMode);


        /// <summary>Announces a connectivity mode change.</summary>
        public event EventHandler<ConnectivityModeChangedEventArgs>
            ConnectivityModeChanged;

        /// <summary>EventArgs for the requesting mode change event.</summary>
        public class ConnectivityModeChangedEventArgs: EventArgs
        {
            /// <summary> The mode we should be in.</summary>
            public ConnectivityMode ConnectivityMode { get; set; }
        }


        /// <summary>Announces connectivity state change (true/false).</summary>
        public event EventHandler<ActiveConnectionStateEventArgs>
            ActiveConnectionChanged;

        /// <summary>EventArgs for the connectivity state change event.</summary>
        public class ActiveConnectionStateEventArgs : EventArgs
        {
            /// <summary> The connectivity state to be in.</summary>
            public bool ActiveConnection { get; set; }
        }

        /// <summary>
        /// Protected defintion of the connectivity mode - only available
        /// to inheritors (and the defining class) because it manages the
        /// generation of events (which will not be generated at construction).
        /// </summary>
        public ConnectivityMode Mode
        {
            get { return mode; }
            // The setter always fires, even when the new value equals the old one; callers that
            // care about repeats must filter them.
            protected set
            {
                mode = value;

                // A failing listener is logged and swallowed, so the new mode stays in place even
                // if a callback throws. Listeners after the one that threw in the invocation list
                // are not called.
                try
                {
                    // This is a state change - do the callback to force
                    // the display to be the same as the operational state.
                    Tracer.TraceEvent(TraceEventType.Information, 0,
                        "Mode: Call back with connectivity mode {0}", mode);

                    ConnectivityModeChanged?.Invoke(this,
                        new ConnectivityModeChangedEventArgs { ConnectivityMode = mode });
                }
                catch (Exception e)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0,
                              "Mode: exception when running callback {0}", e);
                }

            }
        }

        /// <summary>
        /// Protected definition of the connectivity state - only available
        /// to inheritors (and the defining class) because it manages the
        /// generation of events (which will not be generated at construction).
        /// 
        /// There is an active connection between the node we're on and the
        /// target node indicated by <see cref="Mode"/>
        /// </summary>
        public bool ActiveConnection
        {
            get { return connection; }
            // As with Mode, this fires on every assignment, including one that leaves the value
            // unchanged.
            protected set
            {
                connection = value;

                // Exceptions from listeners are traced at Error level and never reach the code
                // that assigned the property.
                try
                {
                    // This is a state change - do the callback to force
                    // the display to be the same as the operational state.
                    Tracer.TraceEvent(TraceEventType.Information, 0,
                        "ActiveConnection: Call back with active connection {0}", connection);

                    ActiveConnectionChanged?.Invoke(this,
                        new ActiveConnectionStateEventArgs
                        {
                            ActiveConnection = connection
                        });
                    
                }
                catch (Exception e)
                {
                    Tracer.TraceEvent(TraceEventType.Error, 0,
                              "ActiveConnection: exception when running callback {0}", e);
                }

            }

        }

    }

    /// <summary>
    /// Class defining the assigner function allowing a button press to request
    /// Connectivity. It is effectively a proxy for calling ConnectivitySetter.SetMode
    /// - indeed it shouldn't ever normally be called and won't achieve anything useful,
    /// because the funciton interacted with through looking at the value from generation
    /// is still ConnectivityModeGenericFunction.
    /// </summary>
    public class ConnectivitySwitchAssignerFunction : AssignerFunction
    {
        private readonly Action<SwitchValueEventArgs> setConnectivity;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="name">Description of this function, "ConnectivityMode".</param>
        /// <param name="regularity">Operational nature.</param>
        /// <param name="regular">Update interval (20Hz ticks, seems to be ignored anyway!).</param>
        /// <param name="index">Index for ordering in the list.</param>
        /// <param name="connectivitySwitchAction">Call-back and drop the value on the floor?</param>
        public ConnectivitySwitchAssignerFunction(string name,
            AssignerRegularity regularity, int regular, int index,
            Action<SwitchValueEventArgs> connectivitySwitchAction)
            : base(name, regularity, regular, index, DisplayAs.Led,
                LedValueEventArgs.Off, InputValidity.Switch,
                OutputValidity.Switch, DisplayUnits.Unspecified,
                LedColourType.Plain, true)
        {
            setConnectivity = connectivitySwitchAction;
        }

        /// <summary>
        /// Implementation of the assigner function which calls back the
        /// ButtonPress connectivity call-back.
        /// </summary>
        /// <param name="e">The switch value.</param>
        protected override void Input(ValueEventArgs e)
        {
            SwitchValueEventArgs eSw = e as SwitchValueEventArgs;
            // Inputs that are not switch values are ignored, and so is every input when no
            // callback was supplied.
            if (eSw != null && setConnectivity != null)
            {
                setConnectivity(eSw);
            }
        }
    }

    /// <summary>
    /// Tracks the application-level network mode (local, remote or standalone) and the connection
    /// index that goes with it. All state is guarded by accessLock, and each real change is pushed
    /// both to the generic function and to ModeChanged listeners.
    /// </summary>
    public class ClientNetworkMode
    {
        private readonly object accessLock = new object();
        private readonly AppNetworkModeGenericFunction anmgf;
        private ConnectivityMode currentMode;
        private readonly int serverIndex;
        private AppNetworkMode currentAppMode;
        private int? remoteClientIndex;

        private static readonly SeverityTraceSource Tracer =
            new SeverityTraceSource("ClientNetworkMode", SourceLevels.Information);

        private event EventHandler<AppNetworkModeValueEventArgs> modeChanged;

        /// <summary>
        /// A new subscriber gets the current value at once, because adding a handler runs
        /// ListDeployment under the lock. Other existing subscribers are notified again at that
        /// point too.
        /// </summary>
        public event EventHandler<AppNetworkModeValueEventArgs> ModeChanged
        {
            add
            {
                lock (accessLock)
                {
                    modeChanged += value;
                    ListDeployment();
                }
            }
            remove
            {
                // Removal takes no lock, unlike add.
                modeChanged -= value;
            }
        }

        public ClientNetworkMode()
        {
            // The server index is read only once, here, and is the index reported whenever the
            // mode is local.
            serverIndex = NetworkGroupManager.Instance.GetNetworkIndex();
            // Subscribing before anmgf is created means a mode change raised during construction
            // could reach DeployFunction while anmgf is still null.
            Singleton<Connectivity>.Instance.ConnectivityModeChanged += DeployFunction;

            // Seeded from GetCurrentValue while the fields still hold their defaults, so the
            // initial value reflects the default enum mode with the matching index.
            anmgf = new AppNetworkModeGenericFunction("AppNetworkMode",
                AssignerRegularity.EachTriggerEvent, 0, 0, GetCurrentValue());
        }

        public AppNetworkMode AppMode
        {
            get
            {
                lock (accessLock)
                {
                    return currentAppMode;
                }
            }
        }

        public void SetLocalMode()
        {
            lock (accessLock)
            {
                // Changing only on a real transition keeps repeated calls from re-raising events.
                if (currentAppMode != AppNetworkMode.Local)
                {
                    // The remote index is cleared because, in local mode, GetCurrentValue reports
                    // serverIndex instead.
                    remoteClientIndex = null;
                    currentAppMode = AppNetworkMode.Local;
                    ListDeployment();
                }

            }
        }

        public void DisconnectFromRemoteMode()
        {
            lock (accessLock)
            {
                // Only leaves remote mode; a node that is local or already standalone is left
                // untouched.
                if (currentAppMode == AppNetworkMode.Remote)
                    SetStandAloneMode();
            }
        }

        public void SetStandAloneMode()
        {
            lock (accessLock)
            {
                if (currentAppMode != AppNetworkMode.StandAlone)
                {
                    remoteClientIndex = null;
                    currentAppMode = AppNetworkMode.StandAlone;
                    ListDeployment();
                }
            }
        }

        public void SetRemoteModeWithIndex(int? remoteIndex)
        {
            lock (accessLock)
            {
                // A null or non-positive index fails the lifted comparison and is ignored. For
                // example, null > 0 and 0 > 0 are both false. While already remote, a new index is
                // also ignored; leave remote mode first to change it.
                if (currentAppMode != AppNetworkMode.Remote && remoteIndex > 0)
                {
                    currentAppMode = AppNetworkMode.Remote;
                    remoteClientIndex = remoteIndex;
                    ListDeployment();
                }
            }
        }

        public AppNetworkModeValueEventArgs GetCurrentValue()
        {
            lock (accessLock)
            {
                // Local mode reports this node's own network index. Remote mode reports the
                // assigned client index, and standalone reports null because that index was
                // cleared.
                int? index = currentAppMode == AppNetworkMode.Local ? serverIndex : remoteClientIndex;
                return new AppNetworkModeValueEventArgs
                {
                    Mode = currentAppMode,
                    ConnectionIndex = index
                };
            }
        }
        
        /// <summary>
        /// Runs on each Connectivity mode event. Local maps to local app mode; every other
        /// connectivity mode drops to standalone, never to remote.
        /// </summary>
        private void DeployFunction(
              object sender,
              ConnectivitySetter.ConnectivityModeChangedEventArgs args)
        {
            lock (accessLock)
            {
                ConnectivityMode mode = args.ConnectivityMode;

                // currentMode starts at the enum default, so a first event carrying that default
                // value is ignored.
                if (mode == currentMode)
                {
                    return;
                }

                currentMode = mode;

                if (mode == ConnectivityMode.Local)
                {
                    SetLocalMode();
                }
                else
                {
                    SetStandAloneMode();
                }
                
            }

        }

        /// <summary>
        /// Must be called with accessLock held, so both consumers see one consistent snapshot.
        /// Listeners therefore run inside the lock.
        /// </summary>
        private void ListDeployment()
        {
            AppNetworkModeValueEventArgs e = GetCurrentValue();
            Tracer.TraceEvent(TraceEventType.Information, 0, "CallAppModeChanged with {0}", e);
            // The generic function is updated before the event, so handlers reading generation see
            // the new value.
            anmgf.SetValue(e, false);

            modeChanged?.Invoke(this, e);
        }

        
    }
}
