/*
 * Manages the lifetime of one WCF service host for a derived service type. It works out the host's
 * endpoint addresses from the configured bindings or schemes, sets up discovery, metadata and
 * fault-detail behaviours, and opens the host. Once open, it watches the host and reopens it
 * automatically after a close or fault, with reopen attempts spaced at least a minute apart. The
 * sequence is that CommonConstruct registers the instance, configuration setters store flags, and
 * OpenService calls the derived InitService, which reads those flags through
 * CommonPreServiceHostInit and CommonPostServiceHostInit. Every change to the host, the
 * announcement client and the restart timer happens under one shared lock.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Discovery;
using System.Threading;
using ServiceModelEx;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkServiceManagerLib
{
    /// <summary>
    /// Derived classes supply ServiceTypeName and InitService. MyOpenService logs an error and
    /// gives up if InitService leaves m_serviceHost null.
    /// </summary>
    public abstract class ManagedService : IDisposable
    {
        public abstract string ServiceTypeName { get; }
        
        /// <summary>
        /// Null before the first open, after a failed open and after CloseServiceHost.
        /// MyOpenService rebuilds it through InitService whenever it is null.
        /// </summary>
        protected ServiceHost m_serviceHost;
        protected List<string> m_schemes;
        /// <summary>
        /// When this is non-null, CommonPreServiceHostInit uses it and ignores m_schemes.
        /// </summary>
        protected List<Binding> m_bindings;
        /// <summary>
        /// Installed as SynchronizationContext.Current only while the host's Open call runs, then
        /// replaced with the caller's context.
        /// </summary>
        protected SynchronizationContext m_synchronizationContext;
        /// <summary>
        /// Starts empty, so BaseAddresses is empty and ProvidesTcpIpEndpoint is false until
        /// CommonPreServiceHostInit fills it.
        /// </summary>
        protected List<AddressAndBinding> m_addressesAndBindings = new List<AddressAndBinding>();

        /// <summary>
        /// Static, so every managed service writes to this one trace source.
        /// </summary>
        protected static readonly SeverityTraceSource s_trace =
            new SeverityTraceSource("ManagedService", SourceLevels.Information);

        /// <summary>
        /// Called only from MyOpenService, under m_accessLock, and only when m_serviceHost is null.
        /// </summary>
        protected abstract void InitService();

        /// <summary>
        /// Raised only from the host's Opened, Closed and Faulted handlers, and those are attached
        /// only when discovery is enabled.
        /// </summary>
        public event EventHandler<EventArgs> StateChanged;

        /// <summary>
        /// Copies both sequences into new lists, so later changes to the caller's collections have
        /// no effect. It also registers this instance with the NetworkServiceManager singleton.
        /// </summary>
        protected void CommonConstruct(IEnumerable<string> schemes, IEnumerable<Binding> bindings, SynchronizationContext synchronizationContext)
        {
            m_bindings = bindings != null ? bindings.ToList() : null;
            m_schemes = schemes != null ? schemes.ToList() : null;
            m_synchronizationContext = synchronizationContext;

            NetworkServiceManager.Instance.AddService(this);
        }

        /// <summary>
        /// Stores one behaviour and replaces any earlier one.
        /// </summary>
        public void AddOptionalEndpointBehaviour(IEndpointBehavior optionalEndpointBehavior)
        {
            m_optionalEndpointBehavior = optionalEndpointBehavior;
        }

        /// <summary>
        /// Checks the planned addresses, not whether the host is open. It returns false before
        /// CommonPreServiceHostInit has run.
        /// </summary>
        public bool ProvidesTcpIpEndpoint()
        {
            return m_addressesAndBindings.Any(adressesAndBinding => adressesAndBinding.Binding.Scheme == Uri.UriSchemeNetTcp);
        }

        /// <summary>
        /// Wraps the endpoint's binding in a CustomBinding so its elements can be inspected. The
        /// endpoint's binding is swapped only when a UDP transport is found; a null binding is only
        /// logged.
        /// </summary>
        public static void DisableIReplyChannelShape(ServiceEndpoint endpoint)
        {
            if (endpoint.Binding != null)
            {
                var newBinding = new CustomBinding(endpoint.Binding);
                if (newBinding.Elements.Find<UdpTransportBindingElement>() != null)
                {
                    // Cannot use this binding (or even CustomBinding) it will bring the StandardBinding which will be overwritten by udpBinding so insert a replacement BindingElement
                    newBinding.Elements.Insert(newBinding.Elements.Count - 1, new DisableIReplyChannelShapeBindingElement());
                    // Endpoints without a UDP transport keep their original binding object.
                    endpoint.Binding = newBinding;
                }
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DisableIReplyChannelShape: Binding was null.");
            }
        }

        /// <summary>
        /// Refuses to build a listener for the IReplyChannel shape and passes every other shape to
        /// the elements below it, so that shape cannot be built through a stack containing this
        /// element.
        /// </summary>
        private class DisableIReplyChannelShapeBindingElement : BindingElement
        {
            public DisableIReplyChannelShapeBindingElement()
            {
            }

            /// <summary>
            /// The element has no fields, so the same instance serves as its own clone.
            /// </summary>
            public override BindingElement Clone()
            {
                return this;
            }

            /// <summary>
            /// Reports no properties of any type.
            /// </summary>
            public override T GetProperty<T>(BindingContext context)
            {
                return default(T);
            }

            public override bool CanBuildChannelListener<TChannel>(BindingContext context)
            {
                if (typeof (TChannel) == typeof (IReplyChannel))
                {
                    return false;
                }

                // For any other channel shape, the answer is whatever the next element down the
                // stack reports.
                return context.CanBuildInnerChannelListener<TChannel>();
            }
        }

        /// <summary>
        /// Fills m_addressesAndBindings before the host is built. Explicit bindings take priority:
        /// if both bindings and schemes were given, the schemes are ignored. Each binding's address
        /// comes from its own Scheme.
        /// </summary>
        protected void CommonPreServiceHostInit()
        {
            if (m_bindings != null)
            {
                m_addressesAndBindings = m_bindings
                    .Select(binding => new AddressAndBinding(GetAddressForScheme(binding.Scheme), binding))
                    .ToList();
                ReplaceNamedPipesUnderMono();
                // Returning here keeps the schemes branch from overwriting the list built from
                // bindings.
                return;
            }

            // If neither list was given, m_addressesAndBindings keeps its previous contents, which
            // start empty.
            if (m_schemes != null)
            {
                m_addressesAndBindings = GetAddressesAndBindingsForSchemes(m_schemes).ToList();
                ReplaceNamedPipesUnderMono();
            }
        }

        /// <summary>
        /// Under Mono, whose WCF carries no duplex session over named pipes and whose pipe listener spins printing to
        /// the console, a service offers TCP instead of named pipes (on this machine's main address, as its other TCP
        /// endpoints), so its clients take TCP.
        /// </summary>
        private void ReplaceNamedPipesUnderMono()
        {
            // Mono is detected by whether the type "Mono.Runtime" can be loaded. Nothing changes
            // on other runtimes or when no pipe endpoint is planned.
            if (Type.GetType("Mono.Runtime") == null || !m_addressesAndBindings.Any(a => a.Binding.Scheme == Uri.UriSchemeNetPipe))
            {
                return;
            }
            // Checked before the pipe entries are removed, so an existing TCP endpoint is not
            // duplicated.
            bool hasTcp = m_addressesAndBindings.Any(a => a.Binding.Scheme == Uri.UriSchemeNetTcp);
            m_addressesAndBindings = m_addressesAndBindings.Where(a => a.Binding.Scheme != Uri.UriSchemeNetPipe).ToList();
            // Example: planned [pipe, tcp] becomes [tcp]; planned [pipe] becomes [tcp] at a new
            // address with the large-message binding.
            if (!hasTcp)
            {
                m_addressesAndBindings.Add(new AddressAndBinding(GetAddressForScheme(Uri.UriSchemeNetTcp),
                    DefaultBindings.MakeLargeMessageTcpBinding()));
            }
        }

        /// <summary>
        /// Requires m_serviceHost to be created already. It adds discovery, metadata and
        /// fault-detail settings according to the flags set by the configuration methods.
        /// </summary>
        protected void CommonPostServiceHostInit()
        {
            if (m_enableDiscovery)
            {
                m_serviceHost.AddServiceEndpoint(new LongTtlWorkaroundUdpDiscoveryEndpoint());

                var serviceDiscoveryBehavior = new ServiceDiscoveryBehavior();
                m_serviceHost.Description.Behaviors.Add(serviceDiscoveryBehavior);
                // An existing announcement client is reused. CloseServiceHost disposes and nulls
                // it when discovery is enabled, so the next host gets a fresh one.
                if (m_announcementClient == null)
                {
                    var announcementEndpoint = new UdpAnnouncementEndpoint();
                    // The announcement endpoint runs over UDP, so its reply channel shape is
                    // disabled the same way as other UDP endpoints.
                    DisableIReplyChannelShape(announcementEndpoint);
                    m_announcementClient = new AnnouncementClient(announcementEndpoint);
                }

                // Hook up to the Service Host state change events so we can publish changes
                m_serviceHost.Opened += OnServiceHostOpened;
                m_serviceHost.Closed += OnServiceHostClosed;
                m_serviceHost.Faulted += OnServiceHostFaulted;
            }

            // Metadata is added only after EnableHttpMexEndpoint has been given a URI. If the host
            // already has a ServiceMetadataBehavior, it is left as it is and its HttpGetUrl is not
            // changed.
            if (m_mexEndpointUri != null)
            {
                // Enable metadata exchange
                var serviceMetadataBehavior = m_serviceHost.Description.Behaviors.Find<ServiceMetadataBehavior>();
                if (serviceMetadataBehavior == null)
                {
                    Console.WriteLine("Adding MEX endpoint to service {0}", ServiceTypeName);
                    serviceMetadataBehavior = new ServiceMetadataBehavior
                    {
                        HttpGetEnabled = true,
                        HttpGetUrl = m_mexEndpointUri
                    };
                    m_serviceHost.Description.Behaviors.Add(serviceMetadataBehavior);
                }
            }

            // In development mode, fault details are always included. Otherwise they are included
            // only after IncludeExceptionDetailsInFaults has been called.
            if (ProcessUtil.IsInDevelopmentMode)
            {
                AddIncludeExceptionDetailInFaultsBehaviour();
            }
            else
            {
                if (m_includeExceptionDetailsInFaults)
                {
                    AddIncludeExceptionDetailInFaultsBehaviour();
                }
            }
        }

        /// <summary>
        /// Changes an existing ServiceDebugBehavior and never adds one; when none is found, it only
        /// logs an error.
        /// </summary>
        private void AddIncludeExceptionDetailInFaultsBehaviour()
        {
            var serviceDebugBehavior = m_serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>();
            if (serviceDebugBehavior != null)
            {
                serviceDebugBehavior.IncludeExceptionDetailInFaults = true;
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "InitService: Could not find ServiceDebugBehavior when setting IncludeExceptionDetailInFaults for service {0}",
                    ServiceTypeName);
            }
        }

        /// <summary>
        /// C# locks are re-entrant, so the public methods can call private helpers that take this
        /// same lock again on the same thread.
        /// </summary>
        private readonly object m_accessLock = new object();
        protected bool m_enableDiscovery;
        protected bool m_sendAnnouncementsAutomatically;
        protected AnnouncementClient m_announcementClient;
        protected Uri m_mexEndpointUri;
        protected bool m_includeExceptionDetailsInFaults;
        /// <summary>
        /// Records what the user asked for: OpenService sets it and CloseService clears it.
        /// RestartService restarts only while it is set, and it is not affected by faults.
        /// </summary>
        private bool m_userWantsServiceOpened;
        private bool m_disposed;
        /// <summary>
        /// There is at most one pending restart timer; it is one-shot and is disposed before each
        /// restart.
        /// </summary>
        private Timer m_restartTimer;
        /// <summary>
        /// Set at the start of each open attempt, whether or not it succeeds, so a failing host
        /// cannot be reopened more than once a minute.
        /// </summary>
        private ulong m_lastRestartAttemptTickCount;
        protected readonly ulong m_minRestartTickCount = 60000; // 1 minute
        protected IEndpointBehavior m_optionalEndpointBehavior;
        /// <summary>
        /// Zero means no port set by SetFixedPort.
        /// </summary>
        protected int m_fixedPort;

        /// <summary>
        /// Example: "A.B.MyService" gives "MyService"; a name without a dot gives LastIndexOf -1,
        /// then index 0, so the whole name is returned.
        /// </summary>
        public string ServiceTypeNameLastPart => ServiceTypeName.Substring(ServiceTypeName.LastIndexOf('.') + 1);

        private void RaiseStateChanged()
        {
            // Subscribers run synchronously on the thread that raised the host event.
            StateChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// AnnounceOnline catches its own errors, so this catch mainly covers exceptions thrown by
        /// StateChanged subscribers.
        /// </summary>
        private void OnServiceHostOpened(object sender, EventArgs args)
        {
            try
            {
                RaiseStateChanged();

                if (m_sendAnnouncementsAutomatically)
                {
                    AnnounceOnline();
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostOpened: Got exception: {0}", e);
                // The exception is rethrown only when the process is set to terminate on unhandled
                // exceptions; otherwise it is only logged.
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Same pattern as the opened handler, but it announces the service as offline.
        /// </summary>
        private void OnServiceHostClosed(object sender, EventArgs args)
        {
            try
            {
                RaiseStateChanged();

                if (m_sendAnnouncementsAutomatically)
                {
                    AnnounceOffline();
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostClosed: Got exception: {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// A fault is announced as offline, the same as a close.
        /// </summary>
        private void OnServiceHostFaulted(object sender, EventArgs args)
        {
            try
            {
                RaiseStateChanged();
                if (m_sendAnnouncementsAutomatically)
                {
                    AnnounceOffline();
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "OnServiceHostFaulted: Got exception: {0}", e);
                if (ProcessUtil.UnhandledExceptionsTerminateProcess)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Sends one online announcement for each host endpoint that yields discovery metadata. The
        /// lock is held during the sends, so a concurrent close waits for them to finish.
        /// </summary>
        public void AnnounceOnline()
        {
            try
            {
                lock (m_accessLock)
                {
                    if (m_serviceHost != null)
                    {
                        if (m_announcementClient != null)
                        {
                            foreach (ServiceEndpoint endpoint in m_serviceHost.Description.Endpoints)
                            {
                                var metadata = EndpointDiscoveryMetadata.FromServiceEndpoint(endpoint);
                                if (metadata != null)
                                {
                                    m_announcementClient.AnnounceOnline(metadata);
                                }
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOnline: Announcement client is NULL!");
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOnline: Service host is NULL!");
                    }
                }
            }
            catch (Exception exception)
            {
                // Send failures are logged as warnings with only the message, and are never
                // propagated to the caller.
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "AnnounceOnline: Failed sending announcement because: {0}", exception.Message);
            }
        }

        /// <summary>
        /// Mirror of AnnounceOnline, sending offline announcements for the same endpoints.
        /// </summary>
        protected void AnnounceOffline()
        {
            try
            {
                lock (m_accessLock)
                {
                    if (m_serviceHost != null)
                    {
                        if (m_announcementClient != null)
                        {
                            foreach (ServiceEndpoint endpoint in m_serviceHost.Description.Endpoints)
                            {
                                var metadata = EndpointDiscoveryMetadata.FromServiceEndpoint(endpoint);
                                if (metadata != null)
                                {
                                    m_announcementClient.AnnounceOffline(metadata);
                                }
                            }
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOffline: Announcement client is NULL!");
                        }
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "AnnounceOffline: Service host is NULL!");
                    }
                }
            }
            catch (Exception exception)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "AnnounceOffline: Failed sending announcement because: {0}", exception.Message);
            }
        }

        protected Uri GetAddressForScheme(string scheme)
        {
            if (scheme == Uri.UriSchemeNetTcp)
            {
                int port = Singleton<FixedServicesManager>.Instance.GetFixedPort(
                    NetworkServiceManager.Instance.NetworkComponentName, ServiceTypeName);
                if (port == 0)
                {
                    port = m_fixedPort;
                }

                if (port == 0)
                {
                    // A free port is looked up on each call, so separate calls can return
                    // different ports.
                    port = DiscoveryHelper.FindAvailablePort();
                }

                // The address uses the machine's main IP address, not localhost.
                string ipAddress = Singleton<HostNetworkInfo>.Instance.GetMainIpAddress();

                string endpoint = "net.tcp://" + ipAddress + ":" + port.ToString() + "/";

                s_trace.TraceEvent(TraceEventType.Information, 0, "Configure service {0} with IP address \"{1}\" endpoint \"{2}\"",
                    ServiceTypeNameLastPart, ipAddress, endpoint);

                return new Uri(endpoint);
            }

            if (scheme == Uri.UriSchemeNetPipe)
            {
                // The new GUID makes every call return a different pipe address, under the
                // component's short name and the service's last name part.
                return new Uri(string.Format("net.pipe://localhost/{0}/{1}/{2}/",
                    NetworkServiceManager.Instance.NetworkComponentShortName,
                    ServiceTypeNameLastPart,
                    Guid.NewGuid().ToString()));
            }

            // For any other scheme, the result is null after an error is logged.
            s_trace.TraceEvent(TraceEventType.Error, 0, "GetAddressForScheme: Don't know about Scheme {0}", scheme);
            return null;
        }

        /// <summary>
        /// Pairs each known scheme with a default binding. Unknown schemes are logged and skipped,
        /// so the result can be shorter than the input.
        /// </summary>
        protected IEnumerable<AddressAndBinding> GetAddressesAndBindingsForSchemes(IEnumerable<string> schemes)
        {
            var addressesAndBindings = new List<AddressAndBinding>();
            foreach (string scheme in schemes)
            {
                if (scheme == Uri.UriSchemeNetTcp)
                {
                    addressesAndBindings.Add(new AddressAndBinding(GetAddressForScheme(scheme), DefaultBindings.MakeDefaultTcpBinding()));
                }
                else if (scheme == Uri.UriSchemeNetPipe)
                {
                    addressesAndBindings.Add(new AddressAndBinding(GetAddressForScheme(scheme), DefaultBindings.MakeDefaultNetPipeBinding()));
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "GetAddressesAndBindingsForSchemes: Don't know about Scheme {0}", scheme);
                }
            }

            return addressesAndBindings;
        }

        /// <summary>
        /// Only sets flags, which CommonPostServiceHostInit reads, so it must be called before the
        /// host is built to take effect.
        /// </summary>
        public void MakeDiscoverable(bool sendAnnouncementsAutomatically)
        {
            m_enableDiscovery = true;
            m_sendAnnouncementsAutomatically = sendAnnouncementsAutomatically;
        }

        /// <summary>
        /// Consulted only when FixedServicesManager returns port 0 for this service.
        /// </summary>
        public void SetFixedPort(int port)
        {
            m_fixedPort = port;
        }

        /// <summary>
        /// Stored only; CommonPostServiceHostInit turns it into a metadata behaviour when the host
        /// is built.
        /// </summary>
        public void EnableHttpMexEndpoint(Uri uri)
        {
            m_mexEndpointUri = uri;
        }

        /// <summary>
        /// Takes effect when CommonPostServiceHostInit next runs, outside development mode.
        /// </summary>
        public void IncludeExceptionDetailsInFaults()
        {
            m_includeExceptionDetailsInFaults = true;
        }

        /// <summary>
        /// Opens the current host, building it first if needed. On failure the host is aborted and
        /// nulled, so the next attempt starts from InitService again.
        /// </summary>
        private void MyOpenService()
        {
            lock (m_accessLock)
            {
                // Recorded before the attempt, so AutoRestartService measures its one-minute gap
                // from this moment.
                m_lastRestartAttemptTickCount = EnvironmentEx.TickCount64;
                if (m_serviceHost == null)
                {
                    InitService();
                }

                if (m_serviceHost != null)
                {
                    // As a .NET framework rule if there is no SynchronizationContext
                    //  async calls will run as requiring a completion
                    //  That rule is overridden if we are in a WPF or Windows Forms synchronization context
                    //  So here we manage the synchronization context to ensure we run completions only
                    //  on the right thread and avoid that exception.
                    SynchronizationContext originalSynchronizationContext = null;
                    try
                    {
                        if (m_synchronizationContext != null)
                        {
                            originalSynchronizationContext = SynchronizationContext.Current;
                            SynchronizationContext.SetSynchronizationContext(m_synchronizationContext);
                        }

                        // Just in case it faults, do not use OnServiceHostFaulted (i.e. not user opened), as we may have made a new service already
                        m_serviceHost.Closed += AutoRestartService;
                        m_serviceHost.Faulted += AutoRestartService;

                        // Open blocks until the host is open or throws; a throw goes to the catch
                        // below.
                        m_serviceHost.Open();

                        // Restores the caller's context after a successful Open. If Open
                        // throws, the catch below restores it instead.
                        if (m_synchronizationContext != null)
                        {
                            SynchronizationContext.SetSynchronizationContext(originalSynchronizationContext);
                        }
                    }
                    catch (Exception exception)
                    {
                        if (m_synchronizationContext != null)
                        {
                            SynchronizationContext.SetSynchronizationContext(originalSynchronizationContext);
                        }

                        // The type is compared exactly, so only a plain CommunicationException is
                        // logged with just its message; derived exception types are logged in
                        // full.
                        if (exception.GetType() == typeof(CommunicationException))
                        {
                            // (No stack trace because exceptions like identity not being found are verbose
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                "OpenService: Exception opening service for {0}: {1}", ServiceTypeName,
                                exception.Message);
                        }
                        else
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                "OpenService: Exception opening service for {0}: {1}", ServiceTypeName, exception);
                        }
                        try
                        {
                            // Clean up the state change event handlers added in CommonPostServiceHostInit
                            if (m_enableDiscovery)
                            {
                                m_serviceHost.Opened -= OnServiceHostOpened;
                                m_serviceHost.Closed -= OnServiceHostClosed;
                                m_serviceHost.Faulted -= OnServiceHostFaulted;
                            }
                            // Aborting and nulling the host makes the next open attempt call
                            // InitService again for a fresh host.
                            m_serviceHost.Abort();
                            m_serviceHost = null;
                        }
                        catch (Exception abortException)
                        {
                            s_trace.TraceEvent(TraceEventType.Error, 0,
                                "OpenService: Exception aborting service {0}: {1}", ServiceTypeName, abortException);
                            // Even if Abort throws, the host is dropped so it will not be reused.
                            m_serviceHost = null;
                        }
                    }
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "OpenService: Failed to create service host for service {0}", ServiceTypeName);
                }
            }
        }

        /// <summary>
        /// Only the first call after construction or after CloseService opens the host; a repeat
        /// call is logged and ignored. A failed open still leaves the flag set.
        /// </summary>
        public void OpenService()
        {
            lock (m_accessLock)
            {
                if (!m_userWantsServiceOpened)
                {
                    m_userWantsServiceOpened = true;
                    MyOpenService();
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "OpenService: Call to open service but open had already been requested for service {0}",
                        ServiceTypeName);
                }
            }
        }

        /// <summary>True from OpenService until CloseService.</summary>
        public bool ServiceOpen => m_userWantsServiceOpened;

        /// <summary>
        /// Closes the service at the user's request, with any pending automatic restart; OpenService opens
        /// it again.
        /// </summary>
        public void CloseService()
        {
            lock (m_accessLock)
            {
                m_userWantsServiceOpened = false;
                // Disposing the timer cancels any automatic restart that is pending.
                m_restartTimer?.Dispose();
                m_restartTimer = null;
                CloseServiceHost();
            }
        }

        /// <summary>
        /// Cancels any pending timed restart, then restarts right away, but only while the user
        /// wants the service open.
        /// </summary>
        public void RestartService()
        {
            lock (m_accessLock)
            {
                if (m_restartTimer != null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0,
                        "RestartService: Timer is set - disabling.");
                    // The timer is stopped before it is disposed, so its callback should not run
                    // again.
                    m_restartTimer.Change(Timeout.InfiniteTimeSpan, Timeout.InfiniteTimeSpan);
                    m_restartTimer.Dispose();
                    m_restartTimer = null;
                }

                if (m_userWantsServiceOpened)
                {
                    MyRestartService();
                }
            }
        }

        /// <summary>
        /// Closes and reopens the host. CloseServiceHost and MyOpenService catch their own errors;
        /// anything else thrown here is logged, not propagated.
        /// </summary>
        private void MyRestartService()
        {
            lock (m_accessLock)
            {
                try
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0,
                        "RestartService: Restarting service {0}", ServiceTypeName);

                    CloseServiceHost();
                    MyOpenService();
                }
                catch (Exception restartServiceException)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "RestartService: Exception restarting service {0}: {1}", ServiceTypeName, restartServiceException);
                }
            }
        }

        /// <summary>
        /// Attached to the host's Closed and Faulted events. It schedules a reopen instead of
        /// reopening directly, keeping attempts at least m_minRestartTickCount apart.
        /// </summary>
        private void AutoRestartService(object sender, EventArgs eventArgs)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0,
                "AutoRestartService: Raised for service {0}", ServiceTypeNameLastPart);
            lock (m_accessLock)
            {
                // Pauses any pending timer while the due time is worked out again.
                m_restartTimer?.Change(-1, -1);
                // Time in milliseconds since the last open attempt.
                ulong recentTickCount = EnvironmentEx.TickCount64 - m_lastRestartAttemptTickCount;
                int dueTime;
                if (recentTickCount > m_minRestartTickCount)
                {
                    // Restart straight away
                    dueTime = (int)TimeSpan.FromSeconds(1.0).TotalMilliseconds;
                }
                else
                {
                    // Example: the last attempt was 20000 ms ago, so the due time is 60000 - 20000
                    // = 40000 ms; had it been 90000 ms ago, the restart would happen after 1000
                    // ms.
                    dueTime = (int)(m_minRestartTickCount - recentTickCount);
                }

                if (m_restartTimer != null)
                {
                    m_restartTimer.Change(dueTime, -1);
                }
                else
                {
                    // A period of -1 makes the timer fire once.
                    m_restartTimer = new Timer(RestartServiceFromTimer, null, dueTime, -1);
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. It clears the timer before restarting, so a fault during the
        /// restart can schedule a new timer through AutoRestartService.
        /// </summary>
        private void RestartServiceFromTimer(object state)
        {
            try
            {
                ThreadManager.AddAndSetDebugName("RestartServiceFromTimer");
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "RestartServiceFromTimer: Restarting service {0}", ServiceTypeNameLastPart);

                lock (m_accessLock)
                {
                    // Assumes the timer is still set; CloseService and RestartService null it
                    // under the same lock.
                    m_restartTimer.Dispose();
                    m_restartTimer = null;
                    MyRestartService();
                }
            }
            catch (Exception restartServiceException)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "RestartServiceFromTimer: Exception restarting service {0}: {1}", ServiceTypeNameLastPart, restartServiceException);
            }
            finally
            {
                ThreadManager.ClearDebugName();
            }
        }

        /// <summary>
        /// Shuts the host down for good, without triggering an automatic restart. All handlers are
        /// removed before Close, so the Closed event does not reach AutoRestartService or the
        /// announcement handlers.
        /// </summary>
        private void CloseServiceHost()
        {
            lock (m_accessLock)
            {
                try
                {
                    if (m_serviceHost != null)
                    {
                        if (m_enableDiscovery)
                        {
                            m_serviceHost.Opened -= OnServiceHostOpened;
                            m_serviceHost.Closed -= OnServiceHostClosed;
                            m_serviceHost.Faulted -= OnServiceHostFaulted;

                            ((IDisposable)m_announcementClient).Dispose();
                            m_announcementClient = null;
                        }

                        // So we don't keep reopening after we close, detach from the handler
                        m_serviceHost.Closed -= AutoRestartService;
                        m_serviceHost.Faulted -= AutoRestartService;

                        // A faulted host is not closed, because Close on a faulted WCF object
                        // throws; Abort below handles it instead.
                        if (m_serviceHost.State != CommunicationState.Faulted)
                        {
                            m_serviceHost.Close();
                        }

                        // Abort runs whenever Close was skipped or did not reach the Closed state.
                        if (m_serviceHost.State != CommunicationState.Closed)
                        {
                            m_serviceHost.Abort();
                        }

                        m_serviceHost = null;
                    }
                }
                catch (Exception closeServiceException)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0,
                        "CloseService: Exception closing service {0} was {1}", ServiceTypeName, closeServiceException);
                    // On any error, both references are dropped so the next open builds fresh
                    // ones.
                    m_serviceHost = null;
                    m_announcementClient = null;
                }
            }
        }

        /// <summary>
        /// Cleanup runs only once and only when disposing is true; no finalizer is declared here.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!m_disposed)
            {
                if (disposing)
                {
                    if (m_restartTimer != null)
                    {
                        m_restartTimer.Dispose();
                        m_restartTimer = null;
                    }
                    CloseServiceHost();
                }
            }
            // Set even when disposing is false, so a later Dispose(true) performs no cleanup.
            m_disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Lists the planned address strings, whether or not the host is open.
        /// </summary>
        public List<string> BaseAddresses => m_addressesAndBindings.Select(addressAndBinding => addressAndBinding.Address.ToString()).ToList();

        /// <summary>
        /// A host that is still opening counts as available. The state is read under the lock, and
        /// any exception is reported as unavailable.
        /// </summary>
        public bool ServiceAvailable
        {
            get
            {
                lock (m_accessLock)
                {
                    try
                    {
                        return m_serviceHost != null && (m_serviceHost.State == CommunicationState.Opened ||
                                                        m_serviceHost.State == CommunicationState.Opening);
                    }

                    catch (Exception serviceAvailableException)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, 
                            "ServiceAvailable: Exception getting state for service {0}: {1}", ServiceTypeName, serviceAvailableException);
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Prints one console line. ServiceAvailable takes m_accessLock, so this waits while an
        /// open or close is in progress.
        /// </summary>
        public void Show(string preamble)
        {
            Console.WriteLine("{0} {1} {2} {3} {4}", 
                preamble,
                ServiceTypeName,
                m_userWantsServiceOpened ? "[User Opened]" : "[Not User Opened]",
                ServiceAvailable ? "" : "(Currently unavailable)",
                BaseAddressHelper.BaseAddressesAsString(BaseAddresses)
                );
        }

    }
}
