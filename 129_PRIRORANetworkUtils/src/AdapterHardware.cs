/*
 * Builds and tracks one configuration object per detected network adapter. Subclasses start
 * detection and pass WMI management objects to CreateAdapters. CreateAdapters skips nulls,
 * duplicates and entries without a GUID, and reserves a key for each remaining adapter.
 * CheckAndRestoreAdapter then builds the config, registers it with the adapter utilities, checks
 * its status, sets its PCB order and may restore its settings. One adapter can later be chosen as
 * the licence adapter, and once chosen it is never replaced. m_lock guards the adapter map and the
 * licence adapter. Handlers added after detection has finished are called at once.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.NetworkUtils.Platform;

namespace PRIRORA.NetworkUtils
{
    /// <summary>
    /// Keeps track of config changes to adapters present in the hardware
    /// </summary>
    public abstract class AdapterHardware
    {
        #region Constructors and Destructors
        /// <summary>
        /// Initialises a new instance of the AdapterHardware class.
        /// </summary>
        protected AdapterHardware (AdapterUtils adapterUtils, bool shouldRestore)
        {
            m_shouldRestore = shouldRestore;
            m_adapterUtils = adapterUtils;
        }
        #endregion

        /// <summary>
        /// Backing delegate for the public event; handlers reach it only through the add accessor,
        /// and only while detection is unfinished.
        /// </summary>
        private event EventHandler m_allAdaptersDetectionFinishedChanged;

        public event EventHandler AllAdaptersDetectionFinishedChanged
        {
            // The finished check and the subscription share m_lock, so a handler is either called
            // here on the caller's thread or stored for OnAllAdaptersDetectionFinishedChanged,
            // never both.
            add
            {
                lock (m_lock)
                {
                    if (AllAdaptersDetectionFinished)
                    {
                        // if detection has already finished, don't go to the 'extraordinary lengths' of storing this in case it never changes..
                        value(this, EventArgs.Empty);
                    }
                    else
                    {
                        m_allAdaptersDetectionFinishedChanged += value;
                    }
                }
            }
            remove
            {
                // Unsubscribing always throws, so any code using -= on this event fails.
                throw new InvalidOperationException();
            }
        }

        public event EventHandler AdapterDetectionIsSlowWarning;
        public event EventHandler LicenceAdapterAssigned;

        /// <summary>
        /// Read under m_lock by the add accessor above, so subclasses decide when late subscribers
        /// are called immediately.
        /// </summary>
        public abstract bool AllAdaptersDetectionFinished { get; }
        /// <summary>
        /// Method to start detection of network adapters
        /// </summary>
        public abstract void DetectAdapters(DetectionScope scope);

        public DetectionScope AdapterDetectionScope { get; protected set; }

        /// <summary>
        /// Gives null for an unknown identifier. It also gives null for an identifier whose config
        /// is still being built or failed to build, because CreateAdapters stores a null
        /// placeholder first. A null identifier throws, as Dictionary.ContainsKey rejects null
        /// keys.
        /// </summary>
        public AdapterConfig GetAdapterConfig(string adapterUniqueIdentifier)
        {
            lock (m_lock)
            {
                return m_adapters.ContainsKey(adapterUniqueIdentifier) ? m_adapters[adapterUniqueIdentifier] : null;
            }
        }
        public AdapterConfig GetLicenceAdapterConfig()
        {
            lock (m_lock)
            {
                return m_licenceAdapter;
            }
        }

        protected static SeverityTraceSource Trace { get; } = new SeverityTraceSource("AdapterHardware", SourceLevels.Information);

        /// <summary>
        /// Returns true without reading the argument once a licence adapter is held. A null or
        /// empty id returns false with a warning. An id with no config (unknown or null
        /// placeholder) logs an error and returns false, so a later call may try again.
        /// </summary>
        protected bool SetLicenceAdapter(string adapterUniqueId)
        {
            lock (m_lock)
            {
                if (m_licenceAdapter == null)
                {
                    if (string.IsNullOrEmpty(adapterUniqueId))
                    {
                        Trace.TraceEvent(TraceEventType.Warning, 0, "SetLicenceAdapter invoked with invalid adapter identifier parameter.");
                        return false;
                    }

                    // GetAdapterConfig locks m_lock again; Monitor locks are re-entrant, so this
                    // nested lock does not block.
                    m_licenceAdapter = GetAdapterConfig(adapterUniqueId);

                    if (m_licenceAdapter != null)
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Information, 0, "SetLicenceAdapter: operation completed successfully with ID " + adapterUniqueId);
                        // Raised while m_lock is still held, so handlers run inside the lock and
                        // are fired only on the first successful assignment.
                        LicenceAdapterAssigned?.Invoke(this, System.EventArgs.Empty);
                    }
                    else
                    {
                        Trace.TraceEvent(System.Diagnostics.TraceEventType.Error, 0, "SetLicenceAdapter: failed to get a valid adapter for ID " + adapterUniqueId);
                    }
                }
                return (m_licenceAdapter != null);
            }
        }

        protected AdapterUtils AdapterUtils
        {
            get
            {
                return m_adapterUtils;
            }
        }

        /// <summary>
        /// Takes no lock itself around m_adapters and m_restoresAttempted; both shown callers
        /// already hold m_lock when calling it.
        /// </summary>
        protected void CreateAdapters(List<System.Management.ManagementObject> managementObjects, bool shouldTryToFixBadStatus = false)
        {
            foreach (System.Management.ManagementObject managementObject in managementObjects)
            {
                if (managementObject == null)
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Adapter detection not possible, null WMI info!");
                    continue;
                }

                // Works on a copy of the WMI object, so the config does not share state with the
                // caller's list.
                System.Management.ManagementObject clonedManagementObject = (managementObject.Clone() as System.Management.ManagementObject);
                string adapterUniqueIdentifier = AdapterWmiUtils.GetAdapterUniqueIdentifier(clonedManagementObject);
                // Makes repeated discovery batches idempotent. A key whose config failed to build
                // keeps its null placeholder, so that adapter is not retried.
                if (m_adapters.ContainsKey(adapterUniqueIdentifier))
                {
                    continue;
                }

                string connectionName = AdapterWmiUtils.GetNetConnectionIDName(clonedManagementObject);
                string guidStr = AdapterWmiUtils.GetGuidStr(clonedManagementObject);
                // Checked before the key is reserved, so an adapter skipped here for a missing
                // GUID can still be created from a later batch.
                if (string.IsNullOrWhiteSpace(guidStr))
                {
                    Trace.TraceEvent(TraceEventType.Error, 0, "Adapter {0} did not have valid GUID.", connectionName);
                    continue;
                }

                Trace.TraceEvent(TraceEventType.Verbose, 0, "CreateAdapters: creating adapter instance {0} for {1}", adapterUniqueIdentifier, connectionName);
                // The placeholder reserves the identifier before the slower config build, so the
                // duplicate check above sees it.
                m_adapters.Add(adapterUniqueIdentifier, null);
                if (m_shouldRestore)
                {
                    // Its keys follow m_adapters, so the duplicate check above also keeps this Add
                    // from throwing. TryRestore relies on this entry.
                    m_restoresAttempted.Add(adapterUniqueIdentifier, new SettingsRestore());
                }

                CheckAndRestoreAdapter(clonedManagementObject, adapterUniqueIdentifier, guidStr, connectionName, shouldTryToFixBadStatus);
            }
        }

        /// <summary>
        /// The config is published under m_lock before its status check, PCB ordering and restore
        /// run. Any exception along the way is logged and swallowed, leaving whatever was stored so
        /// far (possibly the null placeholder).
        /// </summary>
        private void CheckAndRestoreAdapter(
            System.Management.ManagementObject clonedManagementObject,
            string adapterUniqueIdentifier,
            string guidStr,
            string connectionName,
            bool shouldTryToFixBadStatus = false)
        {
            try
            {
                var conf = new AdapterConfig(adapterUniqueIdentifier, connectionName);
                conf.InitialiseFromDetectedGuid(guidStr, clonedManagementObject);

                lock (m_lock)
                {
                    // Registers the adapter with the utilities in the same locked step that swaps
                    // the placeholder for the real config.
                    m_adapterUtils.StoreAvailableAdapter(adapterUniqueIdentifier, connectionName);
                    m_adapters[adapterUniqueIdentifier] = conf;
                }

                conf.CheckAvailabilityStatus(shouldTryToFixBadStatus);
                
                // The PCB order is looked up from the hardware name and PnP device id that
                // InitialiseFromDetectedGuid filled in.
                conf.SetAdapterPcbOrder(m_adapterUtils.AdapterDetectionInfo.IdentifyAdapterPcbOrder(conf.HardwareName, conf.PnpDeviceId));

                if (m_shouldRestore)
                {
                    TryRestore(conf);
                }
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, "CreateAndRestoreAdapter: trying to initialise a new adapter configuration threw {0}", ex);
            }
        }

        private void TryRestore(AdapterConfig conf)
        {
            // An adapter without a SettingsRestore entry (created while restore was off) only logs
            // a warning.
            if (!m_restoresAttempted.TryGetValue(conf.UniqueIdentifier, out SettingsRestore restore))
            {
                Trace.TraceEvent(TraceEventType.Warning, 0, "TryRestore for {0} ({1}): adapter not configured for restore.",
                    conf.UniqueIdentifier, conf.ConnectionName);
                return;
            }
            // A restore is attempted at most once per entry; a repeat call after RestoreAttempted
            // is set only logs.
            if (restore.RestoreAttempted)
            {
                Trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0} ({1}) already attempted.",
                    conf.UniqueIdentifier, conf.ConnectionName);
                return;
            }

            Trace.TraceEvent(TraceEventType.Information, 0, "TryRestore for {0} ({1}) called",
                conf.UniqueIdentifier, conf.ConnectionName);
            restore.TryRestore(conf);
        }

        /// <summary>
        /// Exceptions from handlers are logged, not rethrown. Because a multicast delegate stops at
        /// the first throwing handler, the handlers after it are not called.
        /// </summary>
        protected void OnAllAdaptersDetectionFinishedChanged()
        {
            try
            {
                m_allAdaptersDetectionFinishedChanged?.Invoke(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, $"OnAllAdaptersDetectionFinishedChanged threw: {ex}");
            }
        }

        /// <summary>
        /// Forwards the original sender and arguments unchanged, with the same logging of handler
        /// exceptions.
        /// </summary>
        protected void OnAdapterDetectionIsSlowWarning(object sender, EventArgs eventArgs)
        {
            try
            {
                AdapterDetectionIsSlowWarning?.Invoke(sender, eventArgs);
            }
            catch (Exception ex)
            {
                Trace.TraceEvent(TraceEventType.Error, 0, $"OnAdapterDetectionIsSlowWarning threw: {ex}");
            }
        }
        #region Fields

        /// <summary>
        /// Lock for the adapters
        /// </summary>
        protected readonly object m_lock = new object();
        /// <summary>
        /// Decides whether CreateAdapters makes restore entries and whether CheckAndRestoreAdapter
        /// calls TryRestore.
        /// </summary>
        private readonly bool m_shouldRestore;
        /// <summary>
        /// One SettingsRestore per adapter identifier, filled only when m_shouldRestore is true.
        /// </summary>
        private readonly Dictionary<string, SettingsRestore> m_restoresAttempted = new Dictionary<string, SettingsRestore>();

        /// <summary>
        /// Dictionary of the detected adapters with key unique identifier
        /// </summary>
        protected readonly Dictionary<string, AdapterConfig> m_adapters = new Dictionary<string, AdapterConfig>();

        /// <summary>
        /// Null until SetLicenceAdapter finds a config; read and written under m_lock.
        /// </summary>
        private AdapterConfig m_licenceAdapter;

        #endregion

        #region Properties

        /// <summary>
        /// Supplied once by the constructor; also exposed to subclasses through the AdapterUtils
        /// property.
        /// </summary>
        private readonly AdapterUtils m_adapterUtils;

        #endregion
    }
}
