using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace Project
{
    /// <summary>
    /// The bits that make a Project tick
    /// Two jobs:
    /// 1) as an wholesale data repository for any of its clients
    /// 2) as a conduit for showfile commands to be applied to many clients
    /// </summary>
    internal class TextFileScopePaneEditor
    {
        private static readonly SeverityTraceSource valuesDisposed = new SeverityTraceSource("ProxyClients", SourceLevels.Warning);
        /// <summary>
        /// Client manipulation of assembly data: i.e. configuration and tags
        /// </summary>
        private readonly object currentPath = new object();
        private ClientConverterPaneEditor currentWindow;
        private GroupTokenPaneEditor parentNames;
        private ServerManagerPaneEditor rootWindow;
        #region Construct Project

        /// <summary>
        /// Initializes a new instance of the <see cref = "TextFileScopePaneEditor" /> class.
        /// </summary>
        public TextFileScopePaneEditor()
        {
            // The constructor subscribes to the initialised event before trying registration, so
            // an address that becomes available between the two calls is not missed. On success it
            // unsubscribes again, and on failure the handler retries the registration later.
            lock (currentPath)
            {
                // register to be told when the host's network info is ready
                // this is how we find out when we can be told the IP address
                Singleton<HostNetworkInfo>.Instance.HostProviderInitialised += AllocatePciture;

                // register to be told when the host's IP address changes
                // this needs to happen before we call GetMainIpAddress() or we could be left out in the cold
                if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(ViewDrive, out var ipAddress))
                {
                    valuesDisposed.TraceEvent(TraceEventType.Error, 0, "HostNetwork registration failed.");
                }
                else
                {
                    // Registration succeeded, so the initialised handler is no longer needed.
                    // Leaving it attached would register ViewDrive a second time when the provider
                    // initialises.
                    Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= AllocatePciture;
                }

                // create the new buildings
                DataAssignments = new ClientConverterPaneEditor(ipAddress);
                // Both managers must exist before the event wiring below and before any public
                // member is used. The explicit event accessors and every query go through these
                // properties without null checks.
                ConnectedProxies = new GroupTokenPaneEditor();

                // pass on the relevant ProxyClient events to the new buildings
                ConnectedProxies.versionSet += EditStore;
                // Removal clears the tag, may disable related remote clients and releases a local
                // assignment. Addition tags the client and may re-enable them. Comms-down only
                // hides subscribers.
                ConnectedProxies.wrapperToken += UncheckDeployment;
                ConnectedProxies.rootWindow += ReduceAction;
                // pass on the relevant CurrentShowTagData events to the new buildings
                DataAssignments.currentPath += CopyEditor;
                // Both assignment events are routed to the same handler, which re-tags matching
                // connected clients.
                DataAssignments.currentWindow += CopyEditor;
            }

            // This is created outside the lock because it does not depend on the lock-protected
            // managers or their event wiring.
            RestoreInfo = new ServerManagerPaneEditor();
        }

        private ClientConverterPaneEditor DataAssignments { get => currentWindow;
            set => currentWindow = value;
        }

        private GroupTokenPaneEditor ConnectedProxies { get => parentNames;
            set => parentNames = value;
        }

        /// <summary>
        /// an event for notifying that a proxy client's tag name has changed
        /// </summary>
        public event EventHandler versionSet;

        /// <summary>
        /// an event for notifying that a proxy client has unsubscribed
        /// </summary>
        public event EventHandler wrapperToken;

        // The explicit add and remove mean that as clients register and unregister for these events
        // we register and unregister for the same events on the proxy client manager.
        /// <summary>
        /// Occurs when a proxy client has been added
        /// </summary>
        public event EventHandler ResolveDevice
        {
            // The handler is attached directly to the manager's added event, so subscribers
            // receive the manager's sender rather than this object.
            add
            {
                ConnectedProxies.versionSet += value;
            }

            remove
            {
                ConnectedProxies.versionSet -= value;
            }
        }

        // The explicit add and remove mean that as clients register and unregister for these events
        // we register and unregister for the same events on the proxy client manager.
        /// <summary>
        /// Occurs when a proxy client has been removed
        /// </summary>
        public event EventHandler RegisterAddin
        {
            // The handler is attached directly to the manager's removed event, not to
            // wrapperToken. wrapperToken is raised only from AttachMenuItem.
            add
            {
                ConnectedProxies.wrapperToken += value;
            }

            remove
            {
                ConnectedProxies.wrapperToken -= value;
            }
        }

        /// <summary>
        /// Gets the server proxy client manager.
        /// </summary>
        /// <value>The server proxy client manager.</value>
        public ServerManagerPaneEditor RestoreInfo { get => rootWindow;
            private set => rootWindow = value;
        }

        /// <summary>
        /// Gets the proxy client local IP address.
        /// </summary>
        /// <value>The ip address.</value>
        public string ViewMemory => Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();

        #endregion

        #region Client Calls
        /// <summary>
        /// Gets proxy clients.
        /// </summary>
        /// <returns>A list of all proxy clients.</returns>
        public List<ProxyClient> FindAspect()
        {
            // The returned list holds clones, so setting the flag false here changes only the
            // copies handed to the caller.
            lock (currentPath)
            {
                var proxyClients = ConnectedProxies.RegisterAddin();
                proxyClients.ForEach(p => p.InSyncWithLoadedData = false);
                return SortAddin(proxyClients); 
            }
        }

        /// <summary>
        /// Gets local proxy clients.
        /// </summary>
        /// <returns>A list of all proxy clients running locally on this machine .</returns>
        public List<ProxyClient> ExitTemplate()
        {
            lock (currentPath)
            {
                // Only clients whose command behaviour is DataOriginator are returned, as clones.
                return SortAddin(ConnectedProxies.RegisterAddin().Where(p => p.Details.CommandBehaviour == ClientDataBehaviour.DataOriginator).ToList()); 
            }
        }

        /// <summary>
        /// Gets proxy clients, with configuration loaded not required.
        /// </summary>
        /// <returns>A list of all proxy clients.</returns>
        public IEnumerable<ProxyClient> UnregisterConfig()
        {
            lock (currentPath)
            {
                // This returns clones without resetting InSyncWithLoadedData, unlike FindAspect.
                return SortAddin(ConnectedProxies.RegisterAddin()); 
            }
        }

        /// <summary>
        /// True if there are some local clients
        /// </summary>
        public bool ListEmulator()
        {
            lock (currentPath)
            {
                // This is true only when some client has exactly the tag "LocalFrontPanel1". Other
                // local clients do not count.
                return ConnectedProxies.RegisterAddin().Any(p => p.Details.TagName == "LocalFrontPanel1");
            }
        }
        
        /// <summary>
        /// true: there are some clients
        /// true: all clients are ready to accept showfile commands
        /// false: there are some clients not ready to accept showfile commands
        /// </summary>
        public bool AttachToolbox()
        {
            lock (currentPath)
            {
                // Only clients on this host's main IP address are checked. With none, All returns
                // true, so an empty set counts as ready.
                return ConnectedProxies.RegisterAddin().Where(DisconnectControl).All(p => p.InSyncWithLoadedData);
            }
        }

        /// <summary>
        /// Finds the specific proxy client.
        /// </summary>
        /// <param name="valuesDisposed">The tag name.</param>
        /// <returns></returns>
        public ProxyClient UpdateProcess(string valuesDisposed)
        {
            lock (currentPath)
            {
                // The comparison is ordinal and case-sensitive, and the match is returned as a
                // clone. A null tag argument throws rather than returning null.
                return ConnectedProxies.RegisterAddin().FirstOrDefault(p => valuesDisposed.Equals(p.Details.TagName))?.Clone();
            }
        }

        /// <summary>
        /// Finds the specific proxy client.
        /// </summary>
        /// <param name="valuesDisposed">The client id.</param>
        /// <returns></returns>
        internal ProxyClient AddSymbol(Guid valuesDisposed)
        {
            lock (currentPath)
            {
                // Unlike UpdateProcess, the result is returned as-is and not cloned, so changes
                // made by the caller reach the stored client.
                return ConnectedProxies.ResolveDevice(valuesDisposed);
            }
        }

        #endregion

        #region client connections
        /// <summary>
        /// Add local proxy client.
        /// </summary>
        /// <param name="valuesDisposed">Client to add.</param>
        /// <param name="currentPath">Users callback channel.</param>
        internal void GenerateDevice(Client valuesDisposed, IProjectServiceCallback currentPath)
        {
            lock (this.currentPath)
            {
                // is the proxy running in-group?
                var runningInGroup = valuesDisposed.Details.NetworkGroup == PRIRORA.NetworkDatabaseLib.NetworkGroupManager.Instance.GetNetworkGroup();

                // create the client
                var details = new ProxyClientDetails(valuesDisposed.Details, Singleton<HostNetworkInfo>.Instance.GetMainIpAddress(), runningInGroup);
                // Local clients are built with this host's current main IP address, not an address
                // the client supplies.
                var proxyClient = new DomainResolverPaneEditor(details, valuesDisposed.UniqueId, currentPath, ThreadPriority.BelowNormal);
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "AddAppLocalProxyClient called with client {0}", proxyClient);
                // pass ownership to the Proxy Client Mnager
                ConnectedProxies.UpdateProcess(proxyClient);
            }
        }

        /// <summary>
        /// Add remote proxy client.
        /// </summary>
        /// <param name="valuesDisposed">Client to add.</param>
        internal void CheckLine(VectorContextPaneEditor valuesDisposed)
        {
            lock (currentPath)
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "AddRemoteProxyClient called with client {0}", valuesDisposed);
                // pass ownership to the Proxy Client Mnager
                ConnectedProxies.UpdateProcess(valuesDisposed);
            }
        }

        /// <summary>
        /// Remove proxy client.
        /// </summary>
        /// <param name="valuesDisposed">The ID.</param>
        internal void InsertDatabase(IContextChannel valuesDisposed)
        {
            lock (currentPath)
            {
                // Removal is keyed by the WCF channel, not by id. Follow-on work runs through the
                // manager's removed event into UncheckDeployment.
                ConnectedProxies.ExitTemplate(valuesDisposed);
            }
        }

        /// <summary>
        /// Mark a client as unsubscribed
        /// </summary>
        /// <param name="valuesDisposed">The id.</param>
        public void ListConnection(Guid valuesDisposed)
        {
            lock (currentPath)
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "ClientIsUnsubscribed called with client {0}", valuesDisposed);

                // we don't need to remove proxy clients
                // we just flip some flags because sometimes proxy clients are quite quick about re-subscribing
                var client = ConnectedProxies.ResolveDevice(valuesDisposed);
                if (client != null)
                {
                    // The client is kept in the manager and only its subscriptions are dropped, so
                    // a quick re-subscribe can reuse the same entry.
                    ConnectedProxies.UnregisterConfig(valuesDisposed);
                    // if a front panel unsubscribes, then unsubscribe any fader banks which are using the front panel
                    if (client.Details.IpAddress == ViewMemory && client.Details.Type == ComponentType.FrontPanel && client.Details.NetworkIndex == 1)
                    {
                        // Every client except lighting proxies has its tag cleared, and each
                        // clearing raises a tag-change event.
                        ConnectedProxies.ViewMemory().Where(p => p.Details.Type != ComponentType.ProxyLighting).ToList().ForEach(p => DetachMethod(p, string.Empty));
                    }

                    // The unsubscribe notification goes out after the tag cascade, so listeners
                    // already see the cleared tags.
                    AttachMenuItem(client);
                }

            }
        }
        #endregion

        #region Project Tag Assignments
        /// <summary>
        /// Add a new tag for remote, i.e. an app connecting remotely
        /// </summary>
        /// <param name="valuesDisposed">The tag.</param>
        /// <returns></returns>
        public bool InsertPage(TagAssignmentData valuesDisposed)
        {
            lock (currentPath)
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "AddTagForRemote called with IP={0} App={1} Slot={2}",
                    valuesDisposed.MachineIpAddr, valuesDisposed.AppType, valuesDisposed.SlotIndex);
                // The second argument is true for remote requests. EditStore passes false for
                // locally detected clients.
                return DataAssignments.OpenSolution(valuesDisposed, true);
            }
        }

        /// <summary>
        /// Remove a tag from the product
        /// </summary>
        /// <param name="valuesDisposed">The tag.</param>
        /// <returns></returns>
        public bool OpenAction(TagAssignmentData valuesDisposed)
        {
            lock (currentPath)
            {
                // The format has only two placeholders, so the slot index argument is never shown.
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "RemoveTag called with App={0} Slot={1}",
                    valuesDisposed.MachineIpAddr, valuesDisposed.AppType, valuesDisposed.SlotIndex);
                return DataAssignments.ConnectNetwork(valuesDisposed);
            }
        }
        #endregion

        #region helpers
        /// <summary>
        /// Dumps proxy client data to the system console, for debug only.
        /// </summary>
        public void ClearReference()
        {
            lock (currentPath)
            {
                Console.WriteLine("Connections:");
                ConnectedProxies.AttachToolbox();
                Console.WriteLine("Data assignments:");
                DataAssignments.AddSymbol();
            }
        }

        /// <summary>
        /// React to an IP address change
        /// </summary>
        /// <param name="valuesDisposed">The new IP address</param>
        public void EnableContext(string valuesDisposed)
        {
            TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Warning, 0, "IpAddressChange called, remaking local client assignments with IP address {0}", valuesDisposed);
            lock (currentPath)
            {
                // inmmediately update the local proxy client IP addresses to the new address
                // they'll connect up soon enough using the new IP, based on the DNS and DHCP and MAAAGIC
                ConnectedProxies.ViewMemory().OfType<DomainResolverPaneEditor>().ToList().ForEach(c => c.Details.IpAddress = valuesDisposed);

                // next log out all client's subscribers
                ConnectedProxies.ListEmulator();
            }
        }
        #endregion

        #region client callbacks
        /// <summary>
        /// Updates the tag assignments when a client changes
        /// </summary>
        /// <param name="valuesDisposed">The sender.</param>
        /// <param name="currentPath">The CurrentShowEventArgs instance containing the event data.</param>
        // ReSharper disable once UnusedParameter.Local
        private void CopyEditor(object valuesDisposed, ProcessHelperPaneEditor currentPath)
        {
            // The lock is re-entrant, so DetachMethod can take the same lock while iterating.
            lock (this.currentPath)
            {
                foreach (var proxyClient in ConnectedProxies.ViewMemory())
                {
                    // Only connected clients whose app type and machine address both match the
                    // assignment are re-tagged.
                    if (!proxyClient.CommsReady || proxyClient.Details.Type != currentPath.Data.AppType ||
                        proxyClient.Details.IpAddress != currentPath.Data.MachineIpAddr)
                    {
                        continue;
                    }

                    DetachMethod(proxyClient, currentPath.Tag);
                }
            }
        }

        /// <summary>
        /// Updates the tag assignment.
        /// </summary>
        /// <param name="valuesDisposed">The client to asssign the tag to</param>
        /// <param name="currentPath">The new tag: may be empty or null</param>
        private void DetachMethod(ProxyClient valuesDisposed, string currentPath)
        {
            lock (this.currentPath)
            {
                // check if the tag is changing
                if (currentPath.Equals(valuesDisposed.Details.TagName))
                {
                    return;
                }

                // if the tag is not null
                if (!string.IsNullOrWhiteSpace(currentPath))
                {
                    // and it is not a member of the correct app type
                    if (!currentPath.Contains(valuesDisposed.Details.Type.ToString()))
                    {
                        TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Error, 0, "UpdateTagAssignment cannot assign the tag '{0}' to a client of app '{1}'",
                            currentPath, valuesDisposed.Details.Type );
                        return;
                    }
                }

                // no tag, or different tag
                valuesDisposed.Details.TagName = currentPath;
                // The event is raised while the lock is held, so handlers run under it.
                SaveToolbox(valuesDisposed);
            }
        }

        /// <summary>
        /// Respond to a proxy client being removed
        /// </summary>
        /// <param name="valuesDisposed">The ProxyClient instance of the client being removed</param>
        /// <param name="currentPath">Blank</param>
        private void UncheckDeployment(object valuesDisposed,EventArgs currentPath)
        {
            // sanity check
            var client = valuesDisposed as ProxyClient;
            if (client == null)
            {
                return;
            }

            TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "OnProxyClientRemoved called on client {0}", client);

            // remove its tag.
            // If a client with the same details reconnects, then it will be allocated the tag.
            DetachMethod(client, string.Empty);

            // Only clients not on the server's address cause their related clients to be disabled.
            if (Equals(client.Details.IpAddress, DataAssignments.CurrentServerIpAddress) == false)
            {
                FindView(client);
            }
            else
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "OnProxyClientRemoved: local client \"{0}\" has disconnected", client.Details );
            }
            if (client.Details.IsLocal)
            {
                // Local clients give up their tag assignment, so a reconnecting client can claim
                // it.
                DataAssignments.ConnectNetwork(new TagAssignmentData(client.Details.Type, client.Details.IpAddress, client.Details.NetworkGroup, client.Details.NetworkIndex, client.Details.ProcessId));
            }
        }

        /// <summary>
        /// Respond to a proxy client being added
        /// </summary>
        /// <param name="valuesDisposed">The ProxyClient instance of the client being added</param>
        /// <param name="currentPath">Blank</param>
        private void EditStore(object valuesDisposed, EventArgs currentPath)
        { 
            // sanity check
            var client = valuesDisposed as ProxyClient;
            if (client == null)
            {
                return;
            }

            // if a client is local and it's nameless
            // then you need to look up a tag assignment for it
            TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "OnProxyClientAdded called on client {0}", client);
            // obviously, there may not be a tag assignment for it, in which case throw this client to the trunk of the child catcher van, never to return :-(
            if (client.Details.IsLocal)
            {
                // The second argument is false because this is a local allocation, not a remote
                // request. A failure leaves the client untagged and only warns.
                if (DataAssignments.OpenSolution(new TagAssignmentData(client.Details.Type, client.Details.IpAddress, client.Details.NetworkGroup, client.Details.NetworkIndex, client.Details.ProcessId), false) == false)
                {
                    TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Warning, 0, "OnProxyClientAdded failed to tag client \"{0}\"", client);
                    StatusBar.SendMessage(new WarningMsgEventArgs(
                        "Can't connect a remote client from " + client.Details.MachineName +
                        " to the showfile, check the network group configuration."));
                }
            }

            var updatedTag = DataAssignments.ResolveDevice(client.Details);
            // An empty result means no assignment exists, so the current tag is left as it is.
            if (updatedTag != string.Empty)
            {
                // tag could have changed
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "OnProxyClientAdded Assigning tag for client \"{0}\"", client);
                DetachMethod(client, updatedTag);
            }

            // search for clients with no comms that we could reconnect to
            DeployGroup(client);
        }

        /// <summary>
        /// Respond to a proxy client comms down
        /// </summary>
        /// <param name="valuesDisposed">The ProxyClient</param>
        /// <param name="currentPath">Blank</param>
        private void ReduceAction(object valuesDisposed, EventArgs currentPath)
        {
            var client = valuesDisposed as ProxyClient;
            if (client == null)
            {
                return;
            }

            // hide subscribers for this client
            TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "OnProxyClientCommsDown called with {0}", client);
            // Only subscribers are hidden. The client stays registered so it can recover.
            ConnectedProxies.UnregisterConfig(client.UniqueId);
        }

        /// <summary>
        /// Disables related clients that are still connected
        /// </summary>
        /// <param name="valuesDisposed">The client with the ip address to search from.</param>
        private void FindView(ProxyClient valuesDisposed)
        {
            // get all related clients that are not yet disabled
            var serverClients = CleanControl(valuesDisposed).Where(p => !p.DisabledForServerCommands).ToList();
            
            // log if we did something
            if (serverClients.Count > 0)
            {
                foreach (var p in serverClients)
                {
                    // server ip address, but not connected
                    TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, $"DisableRelatedClientsCommandStatus on {p}");
                    p.DisabledForServerCommands = true;
                }

                // there was a comms failure, so there will be local subscribers on those channels
                var port = DataAssignments.RegisterAddin(valuesDisposed.Details);
                // The status bar warning is sent only when at least one client actually changed
                // state.
                StatusBar.SendMessage(new WarningMsgEventArgs($"Disabling showfile clients in {(valuesDisposed.Details.IsLocal ? "local" : "remote")} slot {port} due to a network disconnection."));

            }
        }

        /// <summary>
        /// Enables subscribers for newly reconnected clients
        /// </summary>
        /// <param name="valuesDisposed">The client with the ip address to search from.</param>
        private void DeployGroup(ProxyClient valuesDisposed)
        {
            // get all related clients that are disabled
            var serverClients = CleanControl(valuesDisposed).Where(p => p.DisabledForServerCommands).ToList();

            // unhide all subscribers on those channels
            if (serverClients.Count > 0)
            {
                foreach (var p in serverClients)
                {
                    // server ip address, and newly connected
                    TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, $"EnableRelatedClientsCommandStatus on {p}");
                    p.DisabledForServerCommands = false;
                }

                // there was a comms failure, so there will be local subscribers on those channels
                var port = DataAssignments.RegisterAddin(valuesDisposed.Details);
                StatusBar.SendMessage(new WarningMsgEventArgs($"Re-enabling showfile clients in {(valuesDisposed.Details.IsLocal ? "local" : "remote")} slot {port} now that their network connection is OK."));
            }
        }

        private IEnumerable<ProxyClient> CleanControl(ProxyClient valuesDisposed)
        {
            var ips = DataAssignments.UnregisterConfig(valuesDisposed.Details);
            // Related clients are those whose tag is in the assignment's list and that have comms
            // ready. Disconnected ones are excluded.
            return ConnectedProxies.RegisterAddin().Where(p => ips.Contains(p.Details.TagName) && p.CommsReady);
        }

        /// <summary>
        /// Calls the proxy client tag name change EventHandler.
        /// </summary>
        /// <param name="valuesDisposed">The client the event is for.</param>
        private void SaveToolbox(ProxyClient valuesDisposed)
        {
            try
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "CallProxyClientTagNameChange called with {0}", valuesDisposed);
                // Exceptions from handlers are caught and logged, so a failing listener cannot
                // break tag updates for the caller.
                versionSet?.Invoke(valuesDisposed, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "CallProxyClientChangeEvent threw {0}", ex);
            }
        }

        /// <summary>
        /// Calls the proxy client unsubscribe EventHandler.
        /// </summary>
        /// <param name="valuesDisposed">The client the event is for.</param>
        private void AttachMenuItem(ProxyClient valuesDisposed)
        {
            try
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "CallProxyUnsubscribe called with {0}", valuesDisposed);
                // Handler exceptions are caught and logged, as in SaveToolbox.
                wrapperToken?.Invoke(valuesDisposed, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Information, 0, "CallProxyUnsubscribe threw {0}", ex);
            }
        }
        #endregion

        #region Sorting
        /// <summary>
        /// Clones the proxy clients
        /// </summary>
        /// <param name="valuesDisposed">The clients to clone.</param>
        /// <returns>The cloned clients.</returns>
        private List<ProxyClient> SortAddin(IEnumerable<ProxyClient> valuesDisposed)
        {
            // Callers always get clones, so callers cannot change shared client state through the
            // returned list.
            return valuesDisposed.Select(p => p.Clone()).ToList(); 
        }

        #endregion
        /// <summary>
        /// Host provider ip address changed.
        /// </summary>
        /// <param name="valuesDisposed">The sender.</param>
        /// <param name="currentPath">The IpAddressChangeEventArgs instance containing the event data.</param>
        // ReSharper disable once UnusedParameter.Local
        private void ViewDrive(object valuesDisposed, IpAddressChangeEventArgs currentPath)
        {
            lock (this.currentPath)
            {
                // Repeated notices of the same address are ignored, so local clients are not
                // needlessly logged out.
                if (currentPath.NewIpAddress.Equals(currentPath.OldIpAddress) == false)
                {
                    EnableContext(currentPath.NewIpAddress);
                    // Client IPs are updated before the assignments are re-keyed to the new
                    // address.
                    DataAssignments.FindAspect(currentPath.NewIpAddress);
                }
            }
        }

        /// <summary>
        /// Respond to the HostProvider's initialisation event
        /// </summary>
        /// <param name="valuesDisposed">The sender.</param>
        /// <param name="currentPath">The IpAddressChangeEventArgs instance containing the event data.</param>
        // ReSharper disable once InconsistentNaming
        private void AllocatePciture(object valuesDisposed, IpAddressChangeEventArgs currentPath)
        {
            // This handler only completes once registration succeeds. If it fails, the handler
            // stays attached for the next initialisation.
            if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(ViewDrive, out var ipAddress))
            {
                TextFileScopePaneEditor.valuesDisposed.TraceEvent(TraceEventType.Error, 0, "HostProviderHasBeenInitialised: registration failed.");
                return;
            }

            // unregister for the HostProvider's initialised event
            Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= AllocatePciture;
            // handle any IP address set
            ViewDrive(valuesDisposed, currentPath);

        }

        /// <summary>
        /// True if the client is on this host's main IP address
        /// </summary>
        /// <param name="valuesDisposed">The client to check.</param>
        private bool DisconnectControl(ProxyClient valuesDisposed)
        {
            // A null IP address on a client throws here.
            return valuesDisposed.Details.IpAddress.Equals(ViewMemory);
        }

    }
}
