using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using PRIRORA.NetworkDatabaseLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.ProjectLib;
using PRIRORA.Severity;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace Project
{
    internal class ProxyClientManager
    {
        static readonly SeverityTraceSource trace = new SeverityTraceSource("ProxyClients", SourceLevels.Warning);

        ClientTagAssignments dataAssignments;
        ClientTagAssignments DataAssignments
        {
            get => dataAssignments;
            set => dataAssignments = value;
        }

        ProxyClientConnections connectedProxies;
        ProxyClientConnections ConnectedProxies
        {
            get => connectedProxies;
            set => connectedProxies = value;
        }

        public event EventHandler versionCache;

        public event EventHandler previousLog;

        /// <summary>
        /// These events forward to ConnectedProxies, so a handler added here is attached directly
        /// to the collection's events. The constructor must have run first.
        /// </summary>
        public event EventHandler SaveConfig
        {
            add => ConnectedProxies.ProxyClientAdded += value;
            remove => ConnectedProxies.ProxyClientAdded -= value;
        }

        public event EventHandler DeployFunction
        {
            add => ConnectedProxies.ProxyClientRemoved += value;
            remove => ConnectedProxies.ProxyClientRemoved -= value;
        }

        ClientRestoreInfo restoreInfo;
        public ClientRestoreInfo RestoreInfo { get => restoreInfo; private set => restoreInfo = value; }        
       
        readonly object syncRoot = new object();
        /// <summary>
        /// The subscription to HostProviderInitialised is made before registering. If registration
        /// fails, it stays in place so that registration is retried once the host provider is
        /// ready. It is removed only when registration succeeds.
        /// </summary>
        public ProxyClientManager()
        {
            lock (syncRoot)
            {
                // Get a host local address for Manager_host
                Singleton<HostNetworkInfo>.Instance.HostProviderInitialised += OnHostProviderInitialised;
                if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(OnIpAddressChange, out string hostIpAddress))
                {
                    trace.TraceEvent(TraceEventType.Warning, 0, "HostNetwork registration failed.");
                }
                else
                {
                    Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= OnHostProviderInitialised;
                }

                // hostIpAddress is passed on even when registration failed, so the tag table
                // starts with whatever the out parameter holds. OnIpAddressChange corrects it
                // later through UpdateLocalServerIp.
                DataAssignments = new ClientTagAssignments(hostIpAddress);

                ConnectedProxies = new ProxyClientConnections();
                ConnectedProxies.ProxyClientAdded += OnProxyClientAdded;
                ConnectedProxies.ProxyClientRemoved += OnProxyClientRemoved;

                ConnectedProxies.ProxyClientCommsDown += OnProxyClientCommsDown;

                DataAssignments.ClientTagAdded += OnTagAssignmentChanged;
                DataAssignments.ClientTagRemoved += OnTagAssignmentChanged;
            }

            // RestoreInfo is created outside the lock, after the handlers are attached.
            // IsLocalFrontPanelReady and IsUnassignedShowfileFollower read it without any null check.
            RestoreInfo = new ClientRestoreInfo();
        }

        public string ListDeployment => Singleton<HostNetworkInfo>.Instance.GetMainOrLoopbackIpAddress();

        /// <summary>
        /// InSyncWithLoadedData is reset on the live clients before they are cloned, so the reset
        /// lasts beyond this call. The copies returned all show false.
        /// </summary>
        public List<ProxyClient> ResetSyncAndGetActiveProxyClients()
        {
            lock (syncRoot)
            {
                List<ProxyClient> proxyClients = ConnectedProxies.GetActiveProxyClients();

                // When retrieving proxy clients from ConnectedProxies,
                // reset the 'in sync with loaded data' state to false
                // so that the GUI can determine that unaccounted for disk slots are no longer in sync.
                proxyClients.ForEach(c => c.InSyncWithLoadedData = false);

                // Callers get clones, so changes they make do not reach the tracked clients.
                return CloneAll(proxyClients);
            }
        }
        public List<ProxyClient> GetUnassignedShowfileFollowers()
        {
            lock (syncRoot)
            {
                List<ProxyClient> proxyClients = (from p in ConnectedProxies.GetActiveProxyClients()
                                                  where IsUnassignedShowfileFollower(p)
                                                  select p).ToList();

                return CloneAll(proxyClients);
            }
        }
        public IEnumerable<ProxyClient> GetActiveProxyClients()
        {
            lock (syncRoot)
            {
                IEnumerable<ProxyClient> proxyClients = ConnectedProxies.GetActiveProxyClients();
                return CloneAll(proxyClients);
            }
        }
        
        bool HasLocalFrontPanel()
        {
            lock (syncRoot)
            {
                return (from p in ConnectedProxies.GetActiveProxyClients()
                        where p.Details.TagName == "LocalFrontPanel1"
                        select p).Any();
            }
        }

        /// <summary>
        /// HasLocalFrontPanel takes the lock, but RestoreInfo.CopyActivity is read after the lock
        /// has been released.
        /// </summary>
        public bool IsLocalFrontPanelReady()
        {
            return HasLocalFrontPanel() && !RestoreInfo.CopyActivity;
        }

        /// <summary>
        /// All returns true when no client is on the host address. The address is taken from
        /// ListDeployment each time, so it follows host address changes.
        /// </summary>
        public bool AreHostClientsInSync()
        {
            lock (syncRoot)
            {
                return (from p in ConnectedProxies.GetActiveProxyClients()
                        where IsOnHostAddress(p)
                        select p)
                        .All(c => c.InSyncWithLoadedData);
            }
        }
        /// <summary>
        /// tagName must not be null, because Equals is called on it. If no client matches, the
        /// result is null.
        /// </summary>
        public ProxyClient GetProxyClientByTag(string tagName)
        {
            lock (syncRoot)
            {
                var proxyClient = (from p in ConnectedProxies.GetActiveProxyClients()
                                   where tagName.Equals(p.Details.TagName)
                                   select p).FirstOrDefault();
                // Show what the system believes it has received, the IP address could have changed.
                return proxyClient?.Clone();
            }
        }
        internal ProxyClient GetProxyClientFromGuid(Guid uniqueId)
        {
            lock (syncRoot)
            {
                return ConnectedProxies.GetProxyClientFromGuid(uniqueId);
            }
        }
        /// <summary>
        /// Duplicate IPs within the group are allowed only when the client is in this host's own
        /// network group.
        /// </summary>
        internal void AddAppLocalProxyClient(Client client, IProjectServiceCallback callback)
        {
            lock (syncRoot)
            {
                bool useGroupDuplicateIps = client.Details.NetworkGroup == NetworkGroupManager.Instance.GetNetworkGroup();

                // Add then tell ConnectedProxies about the proxy client details.
                ProxyClientDetails proxyClientDetails = new ProxyClientDetails(client.Details, Singleton<HostNetworkInfo>.Instance.GetMainOrLoopbackIpAddress(), useGroupDuplicateIps);
                LocalCallbackProxyClient proxyClient = new LocalCallbackProxyClient(proxyClientDetails, client.UniqueId, callback, ThreadPriority.BelowNormal);

                trace.TraceEvent(TraceEventType.Information, 0, "AddAppLocalProxyClient called with client {0}", proxyClient);

                // Add this proxy client to the proxy clients collection.
                ConnectedProxies.AddProxyClient(proxyClient);
            }
        }
        internal void AddRemoteProxyClient(NetworkProxyClient proxyClient)
        {
            lock (syncRoot)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "AddRemoteProxyClient called with client {0}", proxyClient);

                // Add this proxy client to the proxy clients collection.
                ConnectedProxies.AddProxyClient(proxyClient);
            }
        }
        internal void FireProxyClientCommsDown(IContextChannel channel)
        {
            lock (syncRoot)
            {
                ConnectedProxies.FireProxyClientCommsDown(channel);
            }
        }
        /// <summary>
        /// The client is looked up before removal so its details can still be checked afterwards.
        /// If the id is unknown, nothing happens and no unsubscribe is raised.
        /// </summary>
        public void UnsubscribeClient(Guid uniqueId)
        {
            lock (syncRoot)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "ClientIsUnsubscribed called with client {0}", uniqueId);

                ProxyClient proxyClient = ConnectedProxies.GetProxyClientFromGuid(uniqueId);

                if (proxyClient != null)
                {
                    // Get the proxy client with this guid and remove it from the collection.
                    ConnectedProxies.RemoveProxyClientWithGuid(uniqueId);

                    // If this is a local front panel from Manager_host, when it goes away then open an assignment slot, indicating that the panel device is absent.
                    if (proxyClient.Details.IpAddress == ListDeployment && proxyClient.Details.Type == ComponentType.FrontPanel && proxyClient.Details.NetworkIndex == 1u)
                    {
                        foreach (ProxyClient client in from p in ConnectedProxies.GetAllProxyClients() where p.Details.Type != ComponentType.Host select p)
                        {
                            UpdateTagAssignment(client, string.Empty);
                        }
                    }

                    // Notify subscribers that a proxy client has been removed.
                    CallProxyUnsubscribe(proxyClient);
                }
            }
        }
        public bool AddTagForRemote(TagAssignmentData tagData)
        {
            lock (syncRoot)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "AddTagForRemote called with IP={0} App={1} Slot={2}",
                    tagData.MachineIpAddr, tagData.AppType, tagData.SlotIndex);

                // Update the tag relations table with the options, and when a match is made the proxy client will
                // be updated by the observer.
                return DataAssignments.AddTag(tagData, true);
            }
        }

        public bool RemoveTag(TagAssignmentData tagData)
        {
            lock (syncRoot)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "RemoveTag called with App={0} Slot={1}",
                    tagData.MachineIpAddr, tagData.AppType, tagData.SlotIndex);
                // Remove the specified slot.
                return DataAssignments.RemoveTag(tagData);
            }

        }
        /// <summary>
        /// Both collections are printed while the lock is held, so their contents cannot change
        /// partway through.
        /// </summary>
        public void DumpClients()
        {
            lock (syncRoot)
            {
                // Lock these collections because their contents are being enumerated.
                Console.WriteLine("Connections:");
                ConnectedProxies.DumpProxyClients();
                Console.WriteLine("Data assignments:");
                DataAssignments.DisplayTagAssignments();
            }
        }
        /// <summary>
        /// Only LocalCallbackProxyClient clients, the locally added ones, get the new address.
        /// Remote clients keep the address they connected from.
        /// </summary>
        public void ChangeLocalIpAddress(string ipAddress)
        {
            trace.TraceEvent(TraceEventType.Warning, 0, "IpAddressChange called, remaking local client assignments with IP address {0}", ipAddress);
            lock (syncRoot)
            {
                foreach (LocalCallbackProxyClient c in ConnectedProxies.GetAllProxyClients().OfType<LocalCallbackProxyClient>())
                {
                    c.Details.IpAddress = ipAddress;
                }

                ConnectedProxies.RemoveAllNetworkClients();
            }
        }
        void OnTagAssignmentChanged(object sender, TagAssignmentEventArgs e)
        {
            lock (syncRoot)
            {
                foreach (var p in ConnectedProxies.GetAllProxyClients())
                {
                    if (p.CommsReady &&
                        p.Details.Type == e.Data.AppType &&
                        p.Details.IpAddress == e.Data.MachineIpAddr)
                    {
                        UpdateTagAssignment(p, e.Tag);
                    }
                }
            }
        }
        /// <summary>
        /// An empty or whitespace tag is always accepted and clears the client's tag. A non-empty
        /// tag is applied only if its text contains the client's app type name. Setting the tag the
        /// client already has does nothing and raises no event.
        /// </summary>
        void UpdateTagAssignment(ProxyClient proxyClient, string tagName)
        {
            // syncRoot is a Monitor lock and is re-entrant, so callers that already hold it can
            // reach this method safely.
            lock (syncRoot)
            {
                // tagName must not be null here, because Equals is called on it.
                if (tagName.Equals(proxyClient.Details.TagName) == false)
                {
                    if (!string.IsNullOrWhiteSpace(tagName))
                    {

                        if (!tagName.Contains(proxyClient.Details.Type.ToString()))
                        {
                            // Protect from (or at least log) blanket assignment of a tag to a proxy client of the wrong app type.
                            trace.TraceEvent(TraceEventType.Error, 0, "UpdateTagAssignment cannot assign the tag '{0}' to a client of app '{1}'",
                                tagName, proxyClient.Details.Type);
                            return;
                        }
                    }
                    proxyClient.Details.TagName = tagName;

                    // Notify the client's command contracts of the change.
                    CallProxyClientTagNameChange(proxyClient);
                }
            }
        }
        /// <summary>
        /// The order matters here. The tag is cleared first, so subscribers to the tag change see
        /// the client as untagged before related clients are disabled and the local slot is
        /// removed.
        /// </summary>
        void OnProxyClientRemoved(object sender, EventArgs e)
        {
            // Call this ASAP for local and remote proxy clients.
            if (sender is ProxyClient proxyClient)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "OnProxyClientRemoved called on client {0}", proxyClient);

                UpdateTagAssignment(proxyClient, string.Empty);

                // Clients on the server's own address are only logged. Only clients on other
                // machines lock out the related showfile clients.
                if (Equals(proxyClient.Details.IpAddress, DataAssignments.CurrentServerIpAddress) == false)
                {
                    DisableRelatedClientsCommandStatus(proxyClient);                    
                }
                else
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "OnProxyClientRemoved: local client \"{0}\" has disconnected", proxyClient.Details);                        
                }

                // For a local client, its slot entry is removed from the tag table. This undoes
                // the AddTag call made in OnProxyClientAdded.
                if (proxyClient.Details.IsLocal)
                {
                    // Remove the tag from Manager_host if a local panel has disconnected.
                    DataAssignments.RemoveTag(new TagAssignmentData(proxyClient.Details.Type,
                        proxyClient.Details.IpAddress,
                        proxyClient.Details.NetworkGroup,
                        proxyClient.Details.NetworkIndex,
                        proxyClient.Details.ProcessId));
                }
            }
        }
        void OnProxyClientAdded(object sender, EventArgs e)
        {
            // Call this ASAP for local and remote proxy clients.
            if (sender is ProxyClient proxyClient)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "OnProxyClientAdded called on client {0}", proxyClient);

                // For local clients, AddTag is called with false, while AddTagForRemote,
                // used for remote requests, passes true. A false result means no slot could be
                // joined to the showfile.
                if (proxyClient.Details.IsLocal)
                {
                    var combinedTags = DataAssignments.AddTag(new TagAssignmentData(proxyClient.Details.Type,
                                                            proxyClient.Details.IpAddress,
                                                            proxyClient.Details.NetworkGroup,
                                                            proxyClient.Details.NetworkIndex,
                                                            proxyClient.Details.ProcessId), false);

                    if (!combinedTags)
                    {
                        // If we didn't connect the local panel to the showfile, try and tell the user why.
                        trace.TraceEvent(TraceEventType.Warning, 0,
                            "OnProxyClientAdded failed to tag client \"{0}\"",
                            proxyClient);

                        StatusBar.SendMessage(
                            new WarningMsgEventArgs(
                                "Can't connect a remote client from " + proxyClient.Details.MachineName +
                                " to the showfile, check the network group configuration."));
                    }
                }

                // The tag is looked up only after the local slot may have been added above, so a
                // newly created slot can be found. An empty result leaves the client untagged.
                string tagName = DataAssignments.GetAssignedTag(proxyClient.Details);
                if (tagName != string.Empty)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "OnProxyClientAdded Assigning tag for client \"{0}\"", proxyClient);
                    // Don't simply assign the tagName, call the full function because it might reassign the tag.
                    UpdateTagAssignment(proxyClient, tagName);
                }

                // This runs for every added client, so clients disabled by an earlier disconnect
                // on the same slot are re-enabled when it comes back.
                EnableRelatedClientsCommandStatus(proxyClient);
            }
        }
        /// <summary>
        /// A link drop is handled by removing the client from the collection by its id.
        /// </summary>
        void OnProxyClientCommsDown(object sender, EventArgs e)
        {
            // Call this ASAP for local and remote proxy clients.
            if (sender is ProxyClient proxyClient)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "OnProxyClientCommsDown called with {0}", proxyClient);

                ConnectedProxies.RemoveProxyClientWithGuid(proxyClient.UniqueId);
            }
        }
        /// <summary>
        /// Only clients not already disabled are changed. The status bar message is sent only when
        /// at least one client actually changed, so repeated disconnects do not repeat the warning.
        /// </summary>
        void DisableRelatedClientsCommandStatus(ProxyClient proxyClient)
        {
            var disconnectedProxyClients = GetRelatedClients(proxyClient).Where<ProxyClient>(p => !p.DisabledForServerCommands).ToList();
            if (disconnectedProxyClients.Count > 0)
            {
                foreach (var p in disconnectedProxyClients)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, $"DisableRelatedClientsCommandStatus on {p}");
                    p.DisabledForServerCommands = true;
                }
                var slotNumber = DataAssignments.GetSlotIndex(proxyClient.Details);
                StatusBar.SendMessage(new WarningMsgEventArgs(
                    $"Disabling showfile clients in {(proxyClient.Details.IsLocal ? "local" : "remote")} slot {slotNumber} due to a network disconnection."));
            }
        }
        /// <summary>
        /// This mirrors DisableRelatedClientsCommandStatus. Only clients that are currently
        /// disabled are re-enabled, and the message is sent only if any were.
        /// </summary>
        void EnableRelatedClientsCommandStatus(ProxyClient proxyClient)
        {
            var reconnectedProxyClients = GetRelatedClients(proxyClient).Where<ProxyClient>(p => p.DisabledForServerCommands).ToList();
            if (reconnectedProxyClients.Count > 0)
            {
                foreach (var p in reconnectedProxyClients)
                {
                    trace.TraceEvent(TraceEventType.Information, 0, $"EnableRelatedClientsCommandStatus on {p}");
                    p.DisabledForServerCommands = false;
                }
                var slotNumber = DataAssignments.GetSlotIndex(proxyClient.Details);
                StatusBar.SendMessage(new WarningMsgEventArgs(
                    $"Re-enabling showfile clients in {(proxyClient.Details.IsLocal ? "local" : "remote")} slot {slotNumber} now that their network connection is OK."));
            }
        }
        /// <summary>
        /// The result is a deferred query. It is evaluated by the caller's ToList, against the
        /// collection as it is at that moment. Only clients whose comms are ready and whose tag is
        /// among the names returned for this client's details are included.
        /// </summary>
        IEnumerable<ProxyClient> GetRelatedClients(ProxyClient proxyClient)
        {
            List<string> clientNamesWithTags = DataAssignments.TagsOfSameAssignment(proxyClient.Details);

            return from p in ConnectedProxies.GetActiveProxyClients()
                   where clientNamesWithTags.Contains(p.Details.TagName) && p.CommsReady == true
                   select p;
        }
        /// <summary>
        /// Exceptions from subscribers are caught and only traced, so a failing handler cannot
        /// break the tag update running under the lock.
        /// </summary>
        void CallProxyClientTagNameChange(ProxyClient proxyClient)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information,
                                                   0,
                                                   "CallProxyClientTagNameChange called with {0}",
                                                   proxyClient);
                versionCache?.Invoke(proxyClient, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Information,
                                                   0,
                                                   "CallProxyClientChangeEvent threw {0}",
                                                   ex);
            }
        }
        /// <summary>
        /// As with the tag change, handler exceptions are caught and traced so that unsubscribe
        /// processing can finish.
        /// </summary>
        void CallProxyUnsubscribe(ProxyClient proxyClient)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information,
                                                   0,
                                                   "CallProxyUnsubscribe called with {0}",
                                                   proxyClient);
                previousLog?.Invoke(proxyClient, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Information,
                                                   0,
                                                   "CallProxyUnsubscribe threw {0}",
                                                   ex);
            }            
        }
        /// <summary>
        /// Each element is cloned and collected into a new list. The input sequence is enumerated
        /// once.
        /// </summary>
        List<ProxyClient> CloneAll(IEnumerable<ProxyClient> proxyClients)
        {
            return (from c in proxyClients
                    select c.Clone()).ToList();
        }
        /// <summary>
        /// Nothing is done when the address has not changed. Otherwise local client addresses are
        /// rewritten first and the tag table is updated after that.
        /// </summary>
        void OnIpAddressChange(object sender, IpAddressChangeEventArgs e)
        {
            lock (syncRoot)
            {
                // Assert - NewIpAddress is never null or an empty string.
                if (e.NewIpAddress.Equals(e.OldIpAddress) == false)
                {
                    ChangeLocalIpAddress(e.NewIpAddress);

                    // Client tag name connection relations between Manager_host IP address and 127.0.0.1
                    // are not retained by ConnectedProxies. When restarting tag assigner with an
                    // existing set of settings, replace the 'nulled' tags with the right value.
                    DataAssignments.UpdateLocalServerIp(e.NewIpAddress);
                }
            }
        }
        /// <summary>
        /// On failure, this handler stays subscribed so a later initialisation can try again. On
        /// success it unsubscribes and replays the event through OnIpAddressChange, so the new
        /// address is applied straight away.
        /// </summary>
        void OnHostProviderInitialised(object sender, IpAddressChangeEventArgs e)
        {
            if (!Singleton<HostNetworkInfo>.Instance.RegisterAndGetCurrentIpAddress(OnIpAddressChange, out string newHostIpAddress))
            {
                trace.TraceEvent(TraceEventType.Warning, 0, "HostProviderHasBeenInitialised: registration failed.");
                return;
            }
            Singleton<HostNetworkInfo>.Instance.HostProviderInitialised -= OnHostProviderInitialised;
            OnIpAddressChange(sender, e);
        }
        /// <summary>
        /// A showfile follower counts as unassigned when RestoreInfo.IsRestoreUnderway returns false for
        /// its details.
        /// </summary>
        bool IsUnassignedShowfileFollower(ProxyClient proxyClient)
        {
            return proxyClient.Details.CommandBehaviour == ClientDataBehaviour.DataOriginator && !RestoreInfo.IsRestoreUnderway(proxyClient.Details);
        }
        bool IsOnHostAddress(ProxyClient proxyClient)
        {
            return proxyClient.Details.IpAddress.Equals(ListDeployment);
        }
    }
}
