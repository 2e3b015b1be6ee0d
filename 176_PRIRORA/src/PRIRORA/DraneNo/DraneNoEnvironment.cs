/*
 * Wraps the DanteAPI lifecycle for a subclass: opening the solution, setting up and starting the
 * ConMon client, hooking browser node events, and starting or stopping browsing with the service
 * discovery timer. Subclasses override the channel and SDP flags and the Process hooks. The flags
 * are read when the ConMon client or browser is configured, and browser events are unwrapped by
 * private handlers and passed to the hooks.
 */
using DanteFacade.Browsing;
using PRIRORA.DanteDotNet;
using DanteFacadeConMon = DanteFacade.ConMon;
using ServiceDiscoveryManager = PRIRORA.DraneNo.ServiceDiscoveryManager;

namespace PRIRORA.DraneNo
{
        public abstract class DraneNoEnvironment
        {
            /// <summary>
            /// Written to the ConMon client config's RequestLimit each time StartConMon runs.
            /// </summary>
            private const uint ConMonRequestLimit = 40;
            private IServesMetering meteringServer;
            /// <summary>
            /// With the null default, metering stays disabled unless MeteringIsEnabled is
            /// overridden, so the ConMon metering channel is turned off and no server is started or
            /// stopped.
            /// </summary>
            protected DraneNoEnvironment(IServesMetering meteringServer = null)
            {
                MeteringServer = meteringServer;
            }
            public virtual bool MeteringIsEnabled
            {
                // Metering counts as enabled only while a metering server is held.
                get { return MeteringServer != null; }
            }
            public virtual bool SerialIsEnabled
            {
                get { return false; }
            }
            public virtual bool VendorBroadcastIsEnabled
            {
                get { return false; }
            }
            /// <summary>
            /// Copied into the browser config only by ConfigureBrowser, so an override must give
            /// its final value before SubscribeBrowserEvents is called.
            /// </summary>
            protected virtual bool BrowseForSdps
            {
                get { return false; }
            }
            protected IServesMetering MeteringServer
            {
                get { return meteringServer; }
                // Within this class only the constructor assigns it, so the metering server is
                // fixed for the object's lifetime.
                private set { meteringServer = value; }
            }
            internal void Initialise()
            {
                global::DraneNo.DanteDomains.OpenSolution();
            }
            internal void Terminate()
            {
            }
            internal void StartConMon()
            {
                // The config must be filled in before the client starts so that the request limit
                // and channel flags apply to that start.
                ConfigureConMonClient();
                DanteAPI.StartConMonClient();
                if (MeteringIsEnabled)
                {
                    // MeteringIsEnabled is virtual and may be overridden to return true with no
                    // server, so the null-conditional call keeps a null server from throwing.
                    MeteringServer?.Start();
                }

                // Called after the client and any metering server have started, so the hook sees
                // the started state.
                HandleConMonClientChanged();
            }
            private void ConfigureConMonClient()
            {
                // Each flag is read from its virtual property at this moment, so overrides that
                // change later do not reach a client that has already started.
                DanteFacadeConMon.ClientConfig config = DanteAPI.ConMonClientConfig;
                config.RequestLimit = ConMonRequestLimit;
                config.SetMeteringChannelEnabled(MeteringIsEnabled);
                config.SetVendorBroadcastChannelEnabled(VendorBroadcastIsEnabled);
                config.SetSerialChannelEnabled(SerialIsEnabled);
            }
            internal void StopConMon()
            {
                if (MeteringIsEnabled)
                {
                    MeteringServer?.Stop();
                }

                // Called after the metering server stops, matching the order used in StartConMon.
                HandleConMonClientChanged();
            }
            internal void SubscribeBrowserEvents()
            {
                // The SDP setting is applied before the handlers are attached.
                ConfigureBrowser();
                PRIRORA.DanteDotNet.Browsing.Browser browser = DanteAPI.Browser;
                // Each call adds another set of handlers, so calling twice without unsubscribing
                // makes every node event reach the hooks twice.
                browser.NodeAdded += OnNodeAdded;
                browser.NodeModified += OnNodeModified;
                browser.NodeRemoved += OnNodeRemoved;
                browser.NodeNetworkStatusChanged += OnNodeNetworkStatusChanged;
            }
            private void ConfigureBrowser()
            {
                DanteAPI.BrowserConfig.BrowseForSdps = BrowseForSdps;
            }
            internal void UnsubscribeBrowserEvents()
            {
                PRIRORA.DanteDotNet.Browsing.Browser browser = DanteAPI.Browser;
                // Handlers are removed in the reverse order they were added; removing one that was
                // never attached does nothing.
                browser.NodeNetworkStatusChanged -= OnNodeNetworkStatusChanged;
                browser.NodeRemoved -= OnNodeRemoved;
                browser.NodeModified -= OnNodeModified;
                browser.NodeAdded -= OnNodeAdded;
            }
            internal void StartBrowsing()
            {
                DanteAPI.StartBrowsing();
                // StopBrowsing stops the periodic service discovery timer; it starts here.
                ServiceDiscoveryManager.Instance.BrowseStartTimer();
            }
            internal void StopBrowsing()
            {
                DanteAPI.StopBrowsing();
                ServiceDiscoveryManager.Instance.BrowseStopTimer();
            }
            internal void InitialiseDevices()
            {
                DanteAPI.Devices.Initialise();
            }
            internal void TerminateDevices()
            {
            }
            /// <summary>
            /// Empty defaults let a subclass override only the notifications it needs.
            /// </summary>
            protected virtual void HandleConMonClientChanged() { }
            protected virtual void ProcessNodeAdded(NetworkNode node) { }
            protected virtual void ProcessNodeModified(NetworkNode node) { }
            protected virtual void ProcessNodeRemoved(NetworkNode node) { }
            protected virtual void ProcessNodeNetworkStatusChanged(NetworkNode node,
                PRIRORA.DanteDotNet.Browsing.NodeNetworkStatus nodeNetworkStatus)
            { }
            /// <summary>
            /// The private handlers only unwrap the event args and pass the node, plus the status
            /// where there is one, to the matching virtual hook.
            /// </summary>
            private void OnNodeAdded(object sender, PRIRORA.DanteDotNet.Browsing.NodeEventArgs e)
            {
                ProcessNodeAdded(e.Node);
            }
            private void OnNodeModified(object sender, PRIRORA.DanteDotNet.Browsing.NodeEventArgs e)
            {
                ProcessNodeModified(e.Node);
            }
            private void OnNodeRemoved(object sender, PRIRORA.DanteDotNet.Browsing.NodeEventArgs e)
            {
                ProcessNodeRemoved(e.Node);
            }
            private void OnNodeNetworkStatusChanged(object sender, PRIRORA.DanteDotNet.Browsing.NodeNetworkStatusEventArgs e)
            {
                ProcessNodeNetworkStatusChanged(e.NetworkNode, e.NodeNetworkStatus);
            }
        }
    }
