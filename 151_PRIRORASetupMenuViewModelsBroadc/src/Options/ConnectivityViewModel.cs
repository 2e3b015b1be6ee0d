/*
 * Backs the connectivity options screen: surface selection and hide switches, console password,
 * auto-authorise, target IP and audio server port controls, plus a remote connections list that
 * follows the machine's local IP address. The constructor registers for local IP changes with the
 * shared HostNetworkInfo. If that registration fails, it waits for the host provider's initialised
 * event and retries from there, unsubscribing once a retry succeeds. Every new address is passed
 * to Connections. LoadInScope loads scoped children first and then builds this view model's own
 * controls.
 */
namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options
{
    using System.Collections.Generic;
    using System.Diagnostics;

    using PRIRORA.FrontPanel.Shared.Helper;
    using PRIRORA.NetworkUtils;
    using PRIRORA.Severity;
    using PRIRORA.UIFramework;
    using PRIRORA.UIFramework.Assigner;
    using PRIRORA.UtilsLib;

    public class ConnectivityViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource(nameof(ConnectivityViewModel), SourceLevels.Information);

        /// <summary>
        /// Created once, from Connections, after the first local address has been passed to it.
        /// </summary>
        private RemoteLoginDialogHandler loginDialogHandler;

        private readonly LedSwitchAssignerControlViewModel selectMainSurface;
        private readonly LedSwitchAssignerControlViewModel selectRemoteSurface;
        private readonly LedSwitchAssignerControlViewModel hide;

        private RemoteConnectionsViewModel connections;

        private ValueDisplayStringViewModel consoleName;
        private readonly ValueDisplayStringViewModel consolePassword;

        private LedSwitchAssignerControlViewModel enableAutoAuthoriseButtonControl;
        private StringAssignerControlViewModel targetIpAssignerControl;

        private ValueDisplayStringViewModel audioServerPortAssignerControl;

        /// <summary>
        /// Set from outside; this class only stores it and raises a change notification.
        /// </summary>
        private bool isTargetIpAssignerControlValid;

        private string displaySurfaceMode;

        public ConnectivityViewModel()
        {
            this.AddChildren(
                this.selectMainSurface = new LedSwitchAssignerControlViewModel(),
                this.selectRemoteSurface = new LedSwitchAssignerControlViewModel(),
                this.hide = new LedSwitchAssignerControlViewModel(),
                this.consolePassword = new ValueDisplayStringViewModel(),
                this.connections = new RemoteConnectionsViewModel(),
                this.EnableAutoAuthoriseButtonControl = new LedSwitchAssignerControlViewModel(),
                this.TargetIpAssignerControl = new StringAssignerControlViewModel(),
                this.AudioServerPortAssignerControl = new ValueDisplayStringViewModel());

            // Subscribes before the first registration attempt, so the retry handler is already
            // attached if registration fails and the provider initialises later.
            Singleton<HostNetworkInfo>.Instance.HostProviderInitialised += this.HostProviderHasBeenInitialised;
            string localIpAddress;
            if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(this.OnLocalIpAddressChanged, out localIpAddress))
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, "HostNetwork registration failed.");
            }
            else
            {
                // Once registration succeeds, the retry handler is no longer needed and is
                // removed.
                Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= this.HostProviderHasBeenInitialised;
            }

            // Runs whether or not registration succeeded, passing whatever value the out parameter
            // holds.
            this.Connections.LocalIpAddressChanged(localIpAddress);
            this.loginDialogHandler = new RemoteLoginDialogHandler(this.Connections);
        }

        public LedSwitchAssignerControlViewModel SelectMainSurface
        {
            get { return this.selectMainSurface; }
        }

        public LedSwitchAssignerControlViewModel SelectRemoteSurface
        {
            get { return this.selectRemoteSurface; }
        }

        public LedSwitchAssignerControlViewModel Hide
        {
            get { return this.hide; }
        }

        public ValueDisplayStringViewModel ConsoleName
        {
            get { return this.consoleName; }
            private set { this.consoleName = value; }
        }

        public ValueDisplayStringViewModel ConsolePassword
        {
            get { return this.consolePassword; }
        }

        public RemoteConnectionsViewModel Connections
        {
            get { return this.connections; }
        }

        public LedSwitchAssignerControlViewModel EnableAutoAuthoriseButtonControl
        {
            get { return this.enableAutoAuthoriseButtonControl; }
            private set { this.enableAutoAuthoriseButtonControl = value; }
        }

        public StringAssignerControlViewModel TargetIpAssignerControl
        {
            get { return this.targetIpAssignerControl; }

            private set { this.targetIpAssignerControl = value; }
        }

        public ValueDisplayStringViewModel AudioServerPortAssignerControl
        {
            get { return this.audioServerPortAssignerControl; }

            private set { this.audioServerPortAssignerControl = value; }
        }

        /// <summary>
        /// Raises a property change only when the value actually changes; assigning the same value
        /// is a no-op.
        /// </summary>
        public bool IsTargetIpAssignerControlValid
        {
            get
            {
                return this.isTargetIpAssignerControlValid;
            }

            set
            {
                if (value == this.isTargetIpAssignerControlValid)
                {
                    return;
                }

                this.isTargetIpAssignerControlValid = value;
                this.OnPropertyChanged(nameof(this.IsTargetIpAssignerControlValid));
            }
        }

        /// <summary>
        /// Backed by displaySurfaceMode; raises a change notification only when the new string
        /// differs, by ordinal string comparison.
        /// </summary>
        public string SurfaceModeMessageStr
        {
            get
            {
                return this.displaySurfaceMode;
            }

            set
            {
                if (this.displaySurfaceMode != value)
                {
                    this.displaySurfaceMode = value;
                    this.OnPropertyChanged(nameof(this.SurfaceModeMessageStr));
                }
            }
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
#pragma warning disable DF0016
            // Scoped children are loaded into the same scope before this view model's own controls
            // are built below.
            this.LoadAllScopedChildren(assignerScope);
#pragma warning restore DF0016

            // Connections is a child but is not in this map.
            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { this.SelectMainSurface, "SelectMainSurfaceMode" },
                { this.SelectRemoteSurface, "SelectRemoteSurfaceMode" },
                { this.Hide, "HideButton" },
                { this.ConsolePassword, "ConsolePassword" },
                { this.EnableAutoAuthoriseButtonControl, "EnableAutoAuthorise" },
                { this.TargetIpAssignerControl, "TargetIPAddress" },
                { this.AudioServerPortAssignerControl, "AudioServerPort" },
            });
        }

        /// <summary>
        /// Only reports whether the string passes the shared IPv4 check; it does not update
        /// IsTargetIpAssignerControlValid.
        /// </summary>
        public bool CheckIpAddrFormat(string ipStr)
        {
            return IpAddressUtils.ValidIpv4String(ipStr);
        }

        /// <summary>
        /// Forwards the new address to Connections and nothing else.
        /// </summary>
        private void OnLocalIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            this.Connections.LocalIpAddressChanged(e.NewIpAddress);
        }

        /// <summary>
        /// Retries registration each time the provider raises its initialised event. On failure it
        /// logs and stays subscribed, so the next event tries again.
        /// </summary>
        private void HostProviderHasBeenInitialised(object sender, IpAddressChangeEventArgs e)
        {
            string localIpAddress;
            if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(this.OnLocalIpAddressChanged, out localIpAddress))
            {
                TraceSource.TraceEvent(TraceEventType.Warning, 0, $"{nameof(this.HostProviderHasBeenInitialised)}: registration failed.");
                return;
            }

            // After a successful retry, the event's NewIpAddress is forwarded rather than the
            // address returned by the registration call.
            Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= this.HostProviderHasBeenInitialised;
            this.OnLocalIpAddressChanged(sender, e);
        }
    }
}
