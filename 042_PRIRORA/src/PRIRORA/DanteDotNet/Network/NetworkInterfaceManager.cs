/*
 * Chooses and applies the network adapters this singleton works with by trying configuration modes
 * from the provider in order, with ConfigurationMode.None as the last resort. A successful mode
 * reads or sets interfaces through CMM, stores them in ConfiguredInterfaces, points the adapter
 * monitor at their names, subscribes to IP-enabled changes and recomputes ListDeployment. The
 * static provider and monitor must be assigned before Instance is first read, because construction
 * asserts them. The ToSpecification mode can defer its work until the provider raises
 * SpecificationBecameReady, and theLock keeps the immediate and deferred paths from both applying
 * it. Each CMM exchange is retried up to five times, about one second apart.
 */
namespace PRIRORA.DanteDotNet.Network
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Threading;
    using DanteFacade.ConMon;
    using ConMon;
    using Severity;
    using UtilsLib;

    public class NetworkInterfaceManager
    {
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("NetworkInterfaceManager", SourceLevels.Information);
        /// <summary>
        /// Serialises ConfigureToSpecification's immediate path and OnSpecificationBecameReady, so
        /// that only one of them applies the specification and sets AppliedConfigurationMode.
        /// </summary>
        private readonly object theLock = new object();
        /// <summary>
        /// Lazy's default mode is thread-safe, so concurrent first reads of Instance construct only
        /// one manager, and the constructor's asserts run at that first read.
        /// </summary>
        private static readonly Lazy<NetworkInterfaceManager> theInstance = new Lazy<NetworkInterfaceManager>(() => new NetworkInterfaceManager());

        /// <summary>
        /// Null until a CMM exchange succeeds, and overwritten with null again whenever a later
        /// exchange fails.
        /// </summary>
        private PerNetworkResources<ManagerInterface> configuredInterfaces;
        private bool listDeployment;
        /// <summary>
        /// Null means no mode has been applied yet. Once it holds a value,
        /// ConfigureNetworkInterfaces does nothing.
        /// </summary>
        private ConfigurationMode? appliedConfigurationMode;

        private NetworkInterfaceManager()
        {
            PriroraAssert.Assert(NetworkAdapterConfigurationProvider != null, "A NetworkAdapterConfigurationProvider must be provided.");
            PriroraAssert.Assert(NetworkAdapterMonitor != null, "A NetworkAdapterMonitor must be provided.");
        }

        /// <summary>
        /// Only this class reads the provider and the monitor. Both must be set before Instance is
        /// first used.
        /// </summary>
        public static IProvidesNetworkAdapterConfiguration NetworkAdapterConfigurationProvider { private get; set; }
        public static IMonitorsNetworkAdapters NetworkAdapterMonitor { private get; set; }

        public static NetworkInterfaceManager Instance => theInstance.Value;

        public event EventHandler NetworkInterfaceConfigurationCompleted;

        private PerNetworkResources<ManagerInterface> ConfiguredInterfaces
        {
            get => configuredInterfaces;
            set => configuredInterfaces = value;
        }

        /// <summary>
        /// Becomes true when any monitored adapter reports IP enabled. The setter logs and raises
        /// optionsDisposed, with a null sender, only when the value actually changes.
        /// </summary>
        internal bool ListDeployment
        {
            get => listDeployment;
            private set
            {
                if (value != listDeployment)
                {
                    listDeployment = value;
                    TraceSource.TraceInformation("Dante network connection now {0}", listDeployment ? "available" : "unavailable");
                    optionsDisposed?.Invoke(null, EventArgs.Empty);
                }
            }
        }

        internal event EventHandler optionsDisposed;

        /// <summary>
        /// Index of each configured interface. Returns an empty array before configuration or after
        /// a failed CMM exchange.
        /// </summary>
        public int[] NetworkInterfaceIndices
        {
            get
            {
                if (ConfiguredInterfaces == null)
                {
                    return Array.Empty<int>();
                }
                return ConfiguredInterfaces.Select(pair => pair.Value.Index).ToArray();
            }
        }

        /// <summary>
        /// Name of each configured interface, in the same order and with the same empty-array rule
        /// as NetworkInterfaceIndices.
        /// </summary>
        internal string[] TestNode
        {
            get
            {
                if (ConfiguredInterfaces == null)
                {
                    return Array.Empty<string>();
                }
                return ConfiguredInterfaces.Select(pair => pair.Value.Name).ToArray();
            }
        }

        /// <summary>
        /// The setter raises NetworkInterfaceConfigurationCompleted only on a real change, so
        /// moving from null to a mode raises it once.
        /// </summary>
        public ConfigurationMode? AppliedConfigurationMode
        {
            get => appliedConfigurationMode;
            private set
            {
                if (value != appliedConfigurationMode)
                {
                    appliedConfigurationMode = value;
                    NetworkInterfaceConfigurationCompleted?.Invoke(this, EventArgs.Empty);
                }
            }
        }

        public bool NetworkInterfaceConfigurationIsComplete => AppliedConfigurationMode.HasValue;

        /// <summary>
        /// True only after the None fallback was applied, either as the last mode tried or after a
        /// deferred specification failed.
        /// </summary>
        public bool WillNotConfigureNetworkInterfaces => AppliedConfigurationMode.HasValue && AppliedConfigurationMode.Value == ConfigurationMode.None;

        /// <summary>
        /// Returns at once if a mode has already been applied, so repeated calls after completion
        /// are no-ops.
        /// </summary>
        public void ConfigureNetworkInterfaces()
        {
            if (AppliedConfigurationMode.HasValue)
            {
                return;
            }

            try
            {
                // None is pushed first so that it is popped last. The provider's modes are
                // reversed before being pushed, so its first mode is popped first. For example,
                // [CmmDefaults, StandardConfigFile] is pushed as StandardConfigFile, then
                // CmmDefaults, and popped as CmmDefaults, StandardConfigFile, None.
                var configurationModes = new Stack<ConfigurationMode>();
                configurationModes.Push(ConfigurationMode.None);
                NetworkAdapterConfigurationProvider.GetConfigurationModes().Reverse().ForEach(configurationModes.Push);

                // Clearing the stack after a success ends the loop. Otherwise the next mode is
                // tried until the stack is empty.
                do
                {
                    if (TryApplyConfigurationMode(configurationModes.Pop()))
                        configurationModes.Clear();
                } while (configurationModes.Count > 0);
            }
            catch (Exception x)
            {
                // Reached only for exceptions that escape the mode methods, such as those from the
                // provider. AppliedConfigurationMode then stays null.
                TraceSource.TraceEvent(TraceEventType.Error, "Failed to configure network interfaces with {0}", x);
            }
        }

        /// <summary>
        /// Returning true stops the caller from trying later modes. ToSpecification sets
        /// AppliedConfigurationMode itself, now or later, so its result is passed through
        /// unchanged.
        /// </summary>
        private bool TryApplyConfigurationMode(ConfigurationMode mode)
        {
            switch (mode)
            {
                case ConfigurationMode.None:
                    TraceSource.TraceInformation("Initialised with ConfigurationMode.None");
                    AppliedConfigurationMode = mode;
                    return true;
                case ConfigurationMode.CmmDefaults:
                    if (ConfigureFromCmmDefaults())
                    {
                        AppliedConfigurationMode = mode;
                        return true;
                    }
                    break;
                case ConfigurationMode.StandardConfigFile:
                    if (ConfigureFromStandardConfigFile())
                    {
                        AppliedConfigurationMode = mode;
                        return true;
                    }
                    break;
                case ConfigurationMode.ToSpecification:
                    return ConfigureToSpecification();
                default:
                    // If Fail returns, the switch falls through to return false and the next mode
                    // is tried.
                    PriroraAssert.Fail($"Unknown configuration mode: {mode}");
                    break;
            }
            return false;
        }

        /// <summary>
        /// Uses the interfaces CMM already has configured rather than telling CMM which ones to
        /// use.
        /// </summary>
        private bool ConfigureFromCmmDefaults()
        {
            try
            {
                if (ReadCmmConfiguredInterfaces())
                {
                    // The monitor is given the Name of each configured interface, built from
                    // ConfiguredInterfaces as just read.
                    NetworkAdapterMonitor.SetNetworkAdaptersToMonitor(PerNetworkResources<string>.BuildFrom(ConfiguredInterfaces, manager => manager.Name));
                    // Subscribing only after success means later IP-enabled changes recompute
                    // availability only for a configured manager.
                    NetworkAdapterMonitor.NetworkAdaptersIpEnabledChanged += OnNetworkAdaptersIpEnabledChanged;
                    // Sets ListDeployment from the current adapter state without waiting for the
                    // first monitor event.
                    UpdateNetworkAvailability();
                    return true;
                }
            }
            catch (Exception x)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "Failed to configure from CMM with {0}", x);
            }
            return false;
        }

        private bool ConfigureFromStandardConfigFile()
        {
            try
            {
                // A null result means the file supplied no adapter names. Returning false lets the
                // next mode be tried.
                var adapterNames = global::DanteDotNet.NetworkInterfaceConfigurationFileParser.ReadNetworkAdapterNames();
                if (adapterNames == null)
                {
                    return false;
                }

                if (SetCmmActiveInterfaces(adapterNames.ToArray()))
                {
                    NetworkAdapterMonitor.SetNetworkAdaptersToMonitor(PerNetworkResources<string>.BuildFrom(ConfiguredInterfaces, manager => manager.Name));
                    NetworkAdapterMonitor.NetworkAdaptersIpEnabledChanged += OnNetworkAdaptersIpEnabledChanged;
                    UpdateNetworkAvailability();
                    return true;
                }
            }
            catch (Exception x)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "Failed to configure using standard config file with {0}", x);
            }

            return false;
        }

        /// <summary>
        /// Returns true either when the specification was applied now or when it is not ready yet
        /// and will be applied by the event handler. Subscribing before reading
        /// SpecificationIsReady means a readiness change between the two steps still reaches the
        /// handler.
        /// </summary>
        private bool ConfigureToSpecification()
        {
            try
            {
                NetworkAdapterConfigurationProvider.SpecificationBecameReady += OnSpecificationBecameReady;

                if (NetworkAdapterConfigurationProvider.SpecificationIsReady)
                {
                    lock (theLock)
                    {
                        // The handler may already have completed configuration on another thread.
                        // Returning true here avoids applying the specification twice.
                        if (NetworkInterfaceConfigurationIsComplete)
                        {
                            return true;
                        }

                        // Unsubscribing before applying keeps later readiness events from applying
                        // the specification again.
                        NetworkAdapterConfigurationProvider.SpecificationBecameReady -= OnSpecificationBecameReady;

                        if (ApplySpecifiedNetworkAdapters())
                        {
                            AppliedConfigurationMode = ConfigurationMode.ToSpecification;
                            return true;
                        }
                    }
                    // Returning false lets ConfigureNetworkInterfaces fall back to the next mode.
                    // The handler has already been removed.
                    return false;
                }

                // Not ready: OnSpecificationBecameReady will be called by the specification becoming ready.
                return true;
            }
            catch (Exception x)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "Failed to configure using specification with {0}", x);
            }
            return false;
        }

        /// <summary>
        /// Deferred path, which runs after the mode loop has finished. A failure here therefore
        /// sets None directly instead of returning false to a caller.
        /// </summary>
        private void OnSpecificationBecameReady(object sender, EventArgs e)
        {
            // Events raised while the specification is not ready are ignored, and the handler
            // stays subscribed for a later one.
            if (NetworkAdapterConfigurationProvider.SpecificationIsReady)
            {
                lock (theLock)
                {
                    if (NetworkInterfaceConfigurationIsComplete)
                    {
                        return;
                    }

                    NetworkAdapterConfigurationProvider.SpecificationBecameReady -= OnSpecificationBecameReady;

                    if (ApplySpecifiedNetworkAdapters())
                    {
                        AppliedConfigurationMode = ConfigurationMode.ToSpecification;
                        return;
                    }
                    AppliedConfigurationMode = ConfigurationMode.None;
                }
            }
        }

        private bool ApplySpecifiedNetworkAdapters()
        {
            // A null list is logged and fails the mode. Any non-null list is passed to CMM.
            var networkAdapterNames = NetworkAdapterConfigurationProvider.GetSpecifiedNetworkAdapterNames();
            if (networkAdapterNames == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, "NetworkAdapterConfigurationProvider returned no network adapter names.");
                return false;
            }

            if (SetCmmActiveInterfaces(networkAdapterNames.ToArray()))
            {
                NetworkAdapterMonitor.SetNetworkAdaptersToMonitor(PerNetworkResources<string>.BuildFrom(ConfiguredInterfaces, manager => manager.Name));
                NetworkAdapterMonitor.NetworkAdaptersIpEnabledChanged += OnNetworkAdaptersIpEnabledChanged;
                UpdateNetworkAvailability();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each attempt creates and disposes its own CMM client. The attempt counts as done (ok)
        /// once CMM answers, even when it reports no interfaces. In that case no retry happens and
        /// the method returns false.
        /// </summary>
        private bool ReadCmmConfiguredInterfaces()
        {
            PerNetworkResources<ManagerInterface> newConfiguredInterfaces = null;
            var ok = false;
            const int MaxAttempts = 5;
            var attempts = 0;

            do
            {
                attempts++;
                var sw = Stopwatch.StartNew();

                try
                {
                    using (var cmmClient = DanteAPI.CreateConMonManagerClientInstance())
                    {
                        if (!cmmClient.ConnectToServer())
                        {
                            throw new NetworkConfigurationException("Cannot connect CMM to server.");
                        }

                        var availableInterfaces = cmmClient.ConfiguredInterfaces;
                        if (availableInterfaces == null)
                        {
                            throw new NetworkConfigurationException("Failed to get CMM's configured interfaces.");
                        }

                        newConfiguredInterfaces = PerNetworkResources<ManagerInterface>.BuildFrom(availableInterfaces);

                        // An empty set is turned into null, so a CMM that answers with no
                        // interfaces fails this mode.
                        if (!newConfiguredInterfaces.Any())
                        {
                            TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to configure any interfaces from CMM.");
                            newConfiguredInterfaces = null;
                        }

                        TraceSource.TraceEvent(TraceEventType.Information, 0, "({0}/{1}): Configured n/w interfaces from CMM ({2})",
                            attempts, MaxAttempts, newConfiguredInterfaces?.AsString(false) ?? "*none*");
                        ok = true;
                    }
                }
                catch (Exception x)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "({0}/{1}): Failed to configure n/w interfaces from CMM with {2}",
                        attempts, MaxAttempts, x);

                    // Sleeps for the rest of one second from the attempt's start. An attempt
                    // failing after 300 ms waits 700 ms, while one failing after 1200 ms retries
                    // at once. The sleep also happens after the fifth failure.
                    var ms = 1000 - sw.ElapsedMilliseconds;
                    if (ms > 0)
                    {
                        Thread.Sleep((int) ms);
                    }
                }
            }
            while (!ok && attempts < MaxAttempts);

            if (!ok)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to configure n/w interfaces from CMM after {0} attempts. Giving up.", attempts);
            }

            // Overwritten even on failure, so interfaces from an earlier mode do not survive into
            // this one.
            ConfiguredInterfaces = newConfiguredInterfaces;
            return ConfiguredInterfaces != null;
        }

        /// <summary>
        /// Tells CMM which adapters to use, then maps each requested name to a matching available
        /// interface in the requested order. Matching uses string.Equals, which is ordinal and
        /// case-sensitive.
        /// </summary>
        private bool SetCmmActiveInterfaces(string[] adapterNames)
        {
            PerNetworkResources<ManagerInterface> newConfiguredInterfaces = null;
            var ok = false;
            const int MaxAttempts = 5;
            var attempts = 0;

            do
            {
                attempts++;
                var sw = Stopwatch.StartNew();

                try
                {
                    using (var cmmClient = DanteAPI.CreateConMonManagerClientInstance())
                    {
                        if (!cmmClient.ConnectToServer())
                        {
                            throw new NetworkConfigurationException("Cannot connect CMM to server.");
                        }
                        if (!cmmClient.SetActiveInterfaces(adapterNames))
                        {
                            throw new NetworkConfigurationException("Failed to set CMM's active interfaces.");
                        }

                        var availableInterfaces = cmmClient.AvailableInterfaces;
                        if (availableInterfaces == null)
                        {
                            throw new NetworkConfigurationException("Failed to get CMM's available interfaces.");
                        }

                        // Names with no matching available interface are dropped. For example,
                        // requesting ["eth0", "eth1"] when only "eth0" is available yields one
                        // interface.
                        newConfiguredInterfaces = PerNetworkResources<ManagerInterface>.BuildFrom(adapterNames.Select(name => availableInterfaces.FirstOrDefault(
                            manager => manager.Name.Equals(name))).WhereNotNull().ToArray());

                        // A shortfall only logs a warning, and the attempt still counts as
                        // successful.
                        if (newConfiguredInterfaces.Count() != adapterNames.Length)
                        {
                            TraceSource.TraceEvent(TraceEventType.Warning,0, "Failed to configure the required number of CMM interfaces.");
                        }

                        TraceSource.TraceEvent(TraceEventType.Information, 0, "Configured CMM to use n/w interfaces ({0}).",
                            newConfiguredInterfaces?.AsString(false) ?? "*none*");
                        ok = true;
                    }
                }
                catch (Exception x)
                {
                    TraceSource.TraceEvent(TraceEventType.Error, 0, "({0}/{1}): Failed to configure CMM n/w interfaces with {2}",
                        attempts, MaxAttempts, x);

                    // Same one-second spacing between attempts as in ReadCmmConfiguredInterfaces.
                    var ms = 1000 - sw.ElapsedMilliseconds;
                    if (ms > 0)
                    {
                        Thread.Sleep((int)ms);
                    }
                }
            }
            while (!ok && attempts < MaxAttempts);

            if (!ok)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Failed to configure CMM n/w interfaces after {0} attempts. Giving up.", attempts);
            }

            // Replaces any earlier interfaces, including with null after five failed attempts.
            ConfiguredInterfaces = newConfiguredInterfaces;
            return ConfiguredInterfaces != null;
        }

        /// <summary>
        /// The event's payload is not used. UpdateNetworkAvailability reads the current state from
        /// the monitor instead.
        /// </summary>
        private void OnNetworkAdaptersIpEnabledChanged(object sender, PerNetworkResources<bool> e)
        {
            UpdateNetworkAvailability();
        }

        private void UpdateNetworkAvailability()
        {
            // Any over an empty set is false, so with no monitored adapters the network is
            // reported unavailable.
            ListDeployment = NetworkAdapterMonitor.NetworkAdaptersIpEnabled.Any(pair => pair.Value);
        }

        /// <summary>
        /// Thrown inside the retry loops so that a failed CMM step becomes a logged, retried
        /// attempt.
        /// </summary>
        private class NetworkConfigurationException : Exception
        {
            public NetworkConfigurationException(string message) : base(message)
            { }
        }
    }
}
