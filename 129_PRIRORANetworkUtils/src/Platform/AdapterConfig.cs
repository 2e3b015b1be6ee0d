using System;
using System.Diagnostics;
using System.Linq;
using System.Management;
using System.Net;
using System.Threading;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkUtils.Platform
{
    public class AdapterConfig : IAdapterChangeReceiver, IHostNetworkInfoProvider
    {
        #region Private, protected, internal fields

        private const int MaxInitAttempts = 5;
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource(
            nameof(AdapterConfig), SourceLevels.Information);

        private event EventHandler<HwSettingsChangeEventArgs> m_hwSettingsChanged;
        private event EventHandler<AdapterAvailabilityEventArgs> m_availabilityChanged;

        private readonly object m_settingsChangeLock = new object();
        private readonly object m_hwChangeLock = new object();
        private readonly object m_availChangeLock = new object();

        private AdapterWmiConfig m_adapterWmiConfig;
        private ManagementObject m_adapterManagementObject;
        private readonly NetworkInterfaceUtils m_interfaceUtils = new NetworkInterfaceUtils();

        private string m_defaultAdapterIpAddress;
        private IpSettings m_currentIpSettings;
        private HwSettings m_currentHwSettings;
        private int m_numberOfInitAttempts;
        private bool m_shouldTryToFixBadStatus;
        private Thread m_checkStatusThread;

        #endregion Private, protected, internal fields

        #region Public events

        public event EventHandler<IpAddressChangeEventArgs> IpAddressChanged;

        // Just adding the handler causes a call back with the current state (Idempotency),
        // and the event will be fired in future if ever the state changes.
        public event EventHandler<HwSettingsChangeEventArgs> HwSettingsChanged
        {
            add
            {
                // Hook addition and calling back instantiation under the same lock,
                // so that we don't miss any changes that would occur inbetween
                lock (m_hwChangeLock)
                {
                    m_hwSettingsChanged += value;
                    CallHwSettingsChanged(CurrentHwSettings);
                }
            }
            // Removal takes the same lock as addition, so a handler cannot be removed while the
            // add-time callback is still running.
            remove { lock (m_hwChangeLock) m_hwSettingsChanged -= value; }
        }

        // Just adding the handler causes a call back with the current state (Idempotency),
        // and the event will be fired in future if ever the state changes.
        public event EventHandler<AdapterAvailabilityEventArgs> AvailabilityChanged
        {
            add
            {
                // Hook addition and calling back instantiation under the same lock,
                // so that we don't miss any changes that would occur inbetween
                lock (m_availChangeLock)
                {
                    m_availabilityChanged += value;
                    // A new subscriber is called back only when the adapter is already available.
                    // Subscribers that join before that get nothing until
                    // CheckForCorrectHardwareInitialisation fires with true.
                    if (AvailableForUse)
                    {
                        CallAvailabilityChanged(AvailableForUse);
                    }
                }
            }
            remove { lock (m_availChangeLock) m_availabilityChanged -= value; }
        }

        public event EventHandler<IpSettingsChangeEventArgs> IpSettingsChanged;

        // Starts as null, gets a value on (de-)registration, is "" when no error
        public event EventHandler<string> UserSettingsError;
        // Starts as null, gets a value on (de-)registration, is "" when no error
        public event EventHandler<string> AdapterSettingsError;
        public event EventHandler<TextValueEventArgs> IpSubnetIsClashingChange;

        #endregion Public events

        #region Public properties

        public string GuidStr { get; private set; }

        public string ConnectionName { get; private set; }

        public string UniqueIdentifier { get; private set; }

        public int AdapterPcbOrder { get; private set; }

        public InitState State { get; private set; }

        public bool HardwareDetected
        {
            get { return State != InitState.NotDetected; }
        }

        public bool Initialising
        {
            get { return State == InitState.DetectedAndInitialising; }
        }

        public bool AvailableForUse
        {
            get { return State == InitState.InitialisedOk; }
        }

        public string HardwareName
        {
            get { return CurrentHwSettings.Description; }
        }

        public string PnpDeviceId
        {
            get { return CurrentHwSettings.PnpDeviceId; }
        }

        public DateTime? DeviceAvailTimeStamp { get; private set; }

        public IpSettings CurrentIpSettings
        {
            get
            {
                lock (m_settingsChangeLock)
                {
                    // This returns a copy taken under the lock, so callers cannot mutate the
                    // stored settings or see a half-replaced object.
                    return new IpSettings(m_currentIpSettings);
                }
            }
        }

        public HwSettings CurrentHwSettings
        {
            get
            {
                lock (m_hwChangeLock)
                {
                    // This is a copy taken under m_hwChangeLock. Each convenience property below
                    // (HardwareName, Enabled, MacAddress and so on) makes its own copy, so reading
                    // two of them is not one atomic snapshot.
                    return new HwSettings(m_currentHwSettings);
                }
            }
        }

        public string LastUISettingErrorStr { get; private set; }

        public string LastOperatingSystemSettingsErrorStr { get; private set; }

        public string IpSubnetClashErrorStr { get; private set; }

        public bool HasCriticalSettingsError { get; private set; }

        public bool IpSubnetIsClashing { get; private set; }

        public bool IsRestarting
        {
            get { return m_adapterWmiConfig.IsRestarting; }
        }

        public bool Enabled
        {
            get { return CurrentHwSettings.Enabled; }
        }

        public bool MediaConnected
        {
            get { return CurrentHwSettings.BoolMediaConnectionStatus; }
        }

        public string MacAddress
        {
            get { return CurrentHwSettings.MacAddress; }
        }

        public bool IpEnabled
        {
            get { return CurrentIpSettings.IpEnabled; }
        }

        public string IpAddress
        {
            get { return CurrentIpSettings.IpAddr; }
        }

        public string SubNetmask
        {
            get { return CurrentIpSettings.NetMask; }
        }

        public string DnsAddresses
        {
            get { return CurrentIpSettings.DnsAddrs; }
        }

        public string Gateway
        {
            get { return CurrentIpSettings.Gateway; }
        }

        public bool DhcpMode
        {
            get { return CurrentIpSettings.DhcpMode; }
        }

        #endregion Public properties

        #region Construction & Initialisation

        public AdapterConfig(string uniqueIdentifier, string connectionName = "Unknown")
        {
            UniqueIdentifier = uniqueIdentifier;
            ConnectionName = connectionName;

            m_defaultAdapterIpAddress = IPAddress.Any.ToString();
            m_currentHwSettings = new HwSettings();
            m_currentIpSettings = new IpSettings(m_defaultAdapterIpAddress);
        }

        // Called by Carrier when a network adapter has been detected.
        // Initialises the HardwareManagementObject field in order to be able to monitor enabled and default gateway etc
        public void InitialiseFromDetectedGuid(string guidStr, ManagementObject mObject)
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "InitialiseFromDetectedGuid called for adapter {0}", ConnectionName);

            // The state is set before the WMI config exists. A status check that runs in this
            // window reaches CheckAvailabilityStatus, which returns early while m_adapterWmiConfig
            // is still null.
            State = InitState.DetectedAndInitialising;

            // Get the managment object and save it
            m_adapterManagementObject = mObject;

            // The locks are taken in the order settings-then-hardware. Any other code that holds
            // both must nest them the same way or it risks a deadlock.
            lock (m_settingsChangeLock)
            {
                lock (m_hwChangeLock)
                {
                    GuidStr = guidStr;
                    // Save the adapter WMI config details and operations for later use
                    m_adapterWmiConfig = new AdapterWmiConfig(UniqueIdentifier, GuidStr, s_trace);
                }
            }
        }
        #endregion

        #region Public Check status

        public void CheckAvailabilityStatus(bool fixBadStatus)
        {
            // The flag is stored before any check runs, so both the inline path and the background
            // loop use the latest caller's choice.
            m_shouldTryToFixBadStatus = fixBadStatus;
            // Extract the hardware status info every 10 sec
            if (PRIRORA.TalbeVik.ProcessUtil.HardwarePlatform == HardwarePlatform.PC)
            {
                CheckAvailabilityStatus();
                s_trace.TraceEvent(TraceEventType.Information, 0, "CheckAvailabilityStatus performed for {0}({1})",
                    UniqueIdentifier, ConnectionName);
            }
            else if (HardwarePlatformExtensions.IsEmbedded(PRIRORA.TalbeVik.ProcessUtil.HardwarePlatform))
            {
                // While the adapter is initialising, this checks inline on the caller's thread
                // instead of starting the loop, even if the loop is already running.
                if (State == InitState.DetectedAndInitialising)
                {
                    // call CheckAvailabilityStatus if it's not initialised yet even if some other thread is in the middle of initialising
                    CheckAvailabilityStatus();
                }
                else
                {
                    // Only one status thread is ever created for this object. m_checkStatusThread
                    // is never reset, so after the loop ends a later call logs an error and does
                    // nothing.
                    if (null != m_checkStatusThread)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "Check status thread already running");
                        return;
                    }

                    m_checkStatusThread = new Thread(DoCheckStatusLoop)
                    {
                        Name = "Check adapter " + UniqueIdentifier + "(" + ConnectionName + ") status",
                        IsBackground = true,
                        Priority = ThreadPriority.Normal
                    };

                    ThreadManager.Add(m_checkStatusThread);

                    m_checkStatusThread.Start();
                }
            }
        }

        private void DoCheckStatusLoop()
        {
            try
            {
                // Example: with the 10000 ms interval and MaxInitAttempts of 5, a failing adapter
                // is given up on after about six checks, roughly a minute.
                int checkStatusIntervalMs = 10000;

                // The loop runs only while the adapter is undetected or initialising. It ends once
                // the state becomes InitialisedOk or InitialisationFailed.
                while (State == InitState.NotDetected || State == InitState.DetectedAndInitialising)
                {
                    // Only try when the driver is loaded	and we have found the adapter on the system, i.e. when State == DetectedAndInitialising
                    if (State == InitState.DetectedAndInitialising)
                    {
                        CheckAvailabilityStatus();
                        s_trace.TraceEvent(TraceEventType.Information, 0, "CheckAvailabilityStatus performed for {0}({1})",
                            UniqueIdentifier, ConnectionName);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "CheckAvailabilityStatus not attempt since State is {0}", State);
                    }
                    Thread.Sleep(checkStatusIntervalMs);
                }
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "DoCheckStatusLoop threw {0}", e);
                // The exception is rethrown only when the process is set to terminate on unhandled
                // exceptions. Otherwise the thread ends quietly after logging.
                if (PRIRORA.UtilsLib.ProcessUtil.UnhandledExceptionsTerminateProcess) throw;
            }
        }

        private void CheckAvailabilityStatus()
        {
            s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckAvailabilityStatus called for adapter {0}", ConnectionName);

            if (m_adapterWmiConfig == null)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "CheckAvailabilityStatus: the hardware for \"{0}\" is not detected yet!", ConnectionName);
                return;
            }
            try
            {
                RefreshAdapterManagementObject();

                // Get fresh hardware settings
                HwSettings newHwSettings = m_adapterWmiConfig.GetHwSettings(m_adapterManagementObject);
                // The full set of settings is stored, and HwSettingsChanged is raised when they differ.
                UpdateHwSettings(newHwSettings);

                s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckAvailabilityStatus got device info: {0}", newHwSettings);

                // If the adapter is not initialised ok then see with the hardware device availability what is needed
                if (State != InitState.InitialisedOk)
                {
                    if (!CheckForCorrectHardwareInitialisation(newHwSettings))
                    {
                        // Fix the error condition
                        if (m_shouldTryToFixBadStatus)
                        {
                            // FixAdapterStatus counts attempts, so it is only called when fixing
                            // is requested. Checks made without fixing never move the adapter to
                            // InitialisationFailed.
                            FixAdapterStatus(newHwSettings);
                        }

                        // The rest of this is only pertinent when the device it finally fully initialised
                        return;
                    }

                    // ValidateSettings runs only on the check that first sees correct hardware,
                    // because the state is InitialisedOk afterwards.
                    ValidateSettings();
                }
            }
            // Need to ensure that this method doesn't crash out
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "CheckAvailabilityStatus exception {0}", e);
            }
        }
        #endregion Public Check status

        #region Misc public
        public void SetAdapterPcbOrder(int pcbOrder)
        {
            AdapterPcbOrder = pcbOrder;
        }

        // Returns a copy of the IP address at the time of the call. This can be used to detect race conditions - if another thread
        // changes the IP address in the meantime, that will be detected.
        public string RegisterForIpAddressChanges(EventHandler<IpAddressChangeEventArgs> args)
        {
            lock (m_settingsChangeLock)
            {
                IpAddressChanged += args;
                // The address is read while the settings lock is held, and UpdateIpSettings swaps
                // the settings under that same lock. So the value returned matches the state right
                // after subscription. A later change is still delivered through the handler.
                return IpAddress;
            }
        }

        public void DefaultToIpLoopbackAddress()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0, "DefaultToIpLoopbackAddress has been invoked for {0}({1})",
                UniqueIdentifier, ConnectionName);
            m_defaultAdapterIpAddress = IPAddress.Loopback.ToString();
        }

        public void SetAdapterEnabled(bool enabled)
        {
            try
            {
                m_adapterWmiConfig.SetAdapterEnabled(enabled);
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "SetAdapterEnabled adapter {0}: exception {1}", ConnectionName, e);
            }
        }

        public void SetDhcpMode()
        {
            lock (m_settingsChangeLock)
            {
                // In DHCP mode the call returns without a restart, so calling this again does not
                // renew the lease.
                if (DhcpMode == true)
                {
                    // Nothing to do if already in DHCP. To force a renewal, carrier need to restart
                    return;
                }

                try
                {
                    // Hack to avoid EMU-1315- if user switches from fixed to DHCP, the failure to maintain a gateway address deadlocks DHCP.
                    // No changed event is actually generated by the management object!
                    m_adapterWmiConfig.SetFixedGateway(IpAddress);

                    if (!m_adapterWmiConfig.SetDhcpMode())
                    {
                        ReportError("Failed to set DHCP mode");
                        return;
                    }

                    // The restart applies the DHCP change. Unlike the fixed-mode setters, no
                    // forced settings check is made here.
                    m_adapterWmiConfig.Restart();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetDhcpMode adapter {0}: exception {1}", ConnectionName, e);
                    ReportError("Failed to set DHCP mode");
                }
            }
        }

        public void SetFixedMode(string ipAddress = null, string netMask = null)
        {
            lock (m_settingsChangeLock)
            {
                try
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "SetFixedMode on adapter {0} with IP={1} mask={2}", ConnectionName,
                        !String.IsNullOrWhiteSpace(ipAddress) ? ipAddress : "null",
                        !String.IsNullOrWhiteSpace(netMask) ? netMask : "null");

                    // Always sets everything to ensure there are no unwanted changes in the DHCP settings.
                    if (!m_adapterWmiConfig.SetFixedMode(ipAddress, netMask))
                    {
                        ReportError("Failed to set Fixed mode");
                        return;
                    }

                    // Forcing a check makes the new settings come back through IpSettingsChanged
                    // promptly, instead of waiting for the watcher.
                    SettingsChangeWatcher.Instance.ForceCheckForSettingsChanges();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetFixedMode adapter {0}: exception {1}", ConnectionName, e);
                    ReportError("Failed to set Fixed mode");
                }
            }
        }

        public void SetFixedIpAddress(string ipAddr)
        {
            lock (m_settingsChangeLock)
            {
                // SetFixedMode takes m_settingsChangeLock again. This works because Monitor locks
                // are re-entrant on the same thread, and holding the lock keeps the mask read and
                // the write together.
                SetFixedMode(ipAddr, SubNetmask);
            }
        }

        public void SetFixedNetmask(string netMaskAddr)
        {
            lock (m_settingsChangeLock)
            {
                // Nesting under the same lock keeps the current address read and the new mask
                // write atomic with respect to UpdateIpSettings.
                SetFixedMode(IpAddress, netMaskAddr);
            }
        }

        public void ClearGateway()
        {
            lock (m_settingsChangeLock)
            {
                // In DHCP mode the gateway comes from DHCP, so nothing is changed and no error is
                // reported.
                if (DhcpMode)
                {
                    return;
                }
                
                // An adapter always has its current IP address as it's minimum gateway address if there is no other gateway.
                // This cannot be removed because bad things can happen to the PC's network connection :(
                SetFixedGateway(IpAddress);
            }
        }

        public void SetFixedGateway(string gatewayAddr)
        {
            lock (m_settingsChangeLock)
            {
                if (string.IsNullOrWhiteSpace(gatewayAddr) || gatewayAddr.StartsWith("0."))
                {   // An adapter always has its current IP address as it's minimum gateway address if there is no other gateway.
                    // This cannot be removed because bad things can happen to the PC's network connection :(
                    gatewayAddr = IpAddress;
                }

                try
                {
                    if (!m_adapterWmiConfig.SetFixedGateway(gatewayAddr))
                    {
                        ReportError("Failed to set gateway address");
                        return;
                    }

                    SettingsChangeWatcher.Instance.ForceCheckForSettingsChanges();
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetFixedGateway adapter {0}: exception {1}", ConnectionName, e);
                    ReportError("Failed to set gateway address");
                }
            }
        }

        public void SetFixedDns(string[] dnsAddrs, bool forceChange = false)
        {
            lock (m_settingsChangeLock)
            {
                try
                {
                    // forceChange lets a caller write DNS servers even while in DHCP mode. Without
                    // it, this is reported as a user error.
                    if (DhcpMode && !forceChange)
                    {
                        ReportError("Cannot set DNS address when in DHCP");
                        return;
                    }

                    if (!m_adapterWmiConfig.SetFixedDns(dnsAddrs))
                    {
                        ReportError("Failed to set DNS address");
                    }
                }
                catch (Exception e)
                {
                    s_trace.TraceEvent(TraceEventType.Error, 0, "SetFixedDns adapter {0}: exception {1}", ConnectionName, e);
                    ReportError("Failed to set DNS address");
                }
            }
        }

        public ConfigManagerErrorCode GetConfigManagerErrorCode()
        {
            return m_adapterWmiConfig.GetConfigManagerErrorCode();
        }

        public void SetSubnetClashStatus(bool newClashStatus, string clashReasonMessage)
        {
            lock (m_settingsChangeLock)
            {
                // Nothing is raised unless the flag or the message differs. String.Equals treats
                // two nulls as equal.
                if (IpSubnetIsClashing == newClashStatus && String.Equals(IpSubnetClashErrorStr, clashReasonMessage))
                {
                    return;
                }
                IpSubnetIsClashing = newClashStatus;
                IpSubnetClashErrorStr = clashReasonMessage;
                // Unlike the other change events, this one is raised while m_settingsChangeLock is
                // held. Handlers that wait on another thread that takes this lock can deadlock.
                CallIpSubnetIsClashingChange();
            }
        }
        #endregion Misc public

        #region Private
        /// <summary>
        /// This returns true only when there is no config manager error and the device is at full
        /// power. As a side effect it marks the adapter InitialisedOk and raises availability.
        /// </summary>
        private bool CheckForCorrectHardwareInitialisation(HwSettings hwSettings)
        {
            // All is well if we have sorted out the the device availability and error code etc
            if (hwSettings.ConfigManagerErrCode == 0 && hwSettings.Availability == DeviceAvailablity.RunningOrFullPower)
            {
                // Store the status initialised ok value
                State = InitState.InitialisedOk;

                // Let potential clients know that all is OK
                lock (m_availChangeLock)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "CheckForCorrectHardwareInitialisation marking adapter {0} as available", ConnectionName);
                    DeviceAvailTimeStamp = DateTime.Now;
                    // This is raised under m_availChangeLock, so it cannot interleave with the
                    // callback a new subscriber gets in AvailabilityChanged.add.
                    CallAvailabilityChanged(AvailableForUse);
                }

                return true;
            }

            return false;
        }

        private void ShowInitialSettingsOnTerminal()
        {
            s_trace.TraceEvent(TraceEventType.Information, 0,
                "Interface '{0}' ({1}) initialised with {2} IP [\"{3}\" \"{4}\"] and connection state \"{5}\"",
                GuidStr, ConnectionName, m_currentIpSettings.DhcpMode ? "DHCP" : "Static",
                m_currentIpSettings.IpAddr, m_currentIpSettings.NetMask, m_currentHwSettings.MediaConnectionStatus);

            if (m_currentHwSettings.ConfigManagerErrCode != ConfigManagerErrorCode.NoError)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "ValidateInitialSettings: adapter {0} has config manager error code of {1}", GuidStr, m_currentHwSettings.ConfigManagerErrCode);
            }

            if (m_currentHwSettings.LastErrorCode != 0)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "ValidateInitialSettings: adapter {0} has logical device error code of {1} '{2}'", GuidStr, m_currentHwSettings.LastErrorCode, m_currentHwSettings.ErrorDescription);
            }

            // This assumes IpAddr is non-null. UpdateIpSettings always passes it through
            // GetValidIpAddress before storing it.
            if (m_currentIpSettings.IpAddr.Equals(m_defaultAdapterIpAddress))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "ValidateInitialSettings: adapter {0} initialised with default IP address {1}", GuidStr, m_currentIpSettings.IpAddr);
            }
        }

        #endregion Private

        #region Settings Change - Carrier level
        // Called by Carrier to inform about settings changed.
        // If they are different from the known settings then the generic registed callback gets called.

        void IAdapterChangeReceiver.HardwareSettingsChanged(HwSettings newHwSettings)
        {
            // If we're not ok then may well need to set the error settings on the hardware to 0
            if (State != InitState.InitialisedOk)
            {
                // The result is ignored. This only promotes the state to InitialisedOk when the
                // reported hardware is healthy. Unlike the polling path, it never calls
                // FixAdapterStatus or ValidateSettings.
                CheckForCorrectHardwareInitialisation(newHwSettings);
            }

            UpdateHwSettings(newHwSettings);
        }

        void IAdapterChangeReceiver.IpSettingsChanged(IpSettings newIpSettings)
        {
            UpdateIpSettings(newIpSettings);
        }

        // Called when the underlying hardware changes settings, note this adapter might be about to disappear, but we will keep the last known adapter details and state
        private void UpdateHwSettings(HwSettings newHwSettings)
        {
            bool hwChanged = false;

            lock (m_hwChangeLock)
            {
                // Equals decides whether anything is raised. Identical settings reported again
                // cause no event.
                hwChanged = !m_currentHwSettings.Equals(newHwSettings);

                if (hwChanged)
                {
                    m_currentHwSettings = newHwSettings;
                }
            }

            if (hwChanged)
            {
                // Call the delegate outside the lock to avoid deadlocks during fire-up.
                CallHwSettingsChanged(new HwSettings(newHwSettings));
            }
        }

        // Add test state for the Ip Address
        public void UpdateIpSettings(IpSettings newIpSettings)
        {
            bool ipChanged = false;

            // The old address is read outside the lock, so a concurrent update can make the
            // reported old address stale.
            var oldIpAddress = m_currentIpSettings.IpAddr;
            // The incoming object is modified in place, so the caller's instance has its address
            // normalised too.
            newIpSettings.IpAddr = GetValidIpAddress(newIpSettings.IpAddr);
            var newIpAddress = newIpSettings.IpAddr;

            lock (m_settingsChangeLock)
            {
                // Test what we have got out of the adapter, sets error state if there is
                DetectMultipleOrConflictingIpAddress(newIpSettings);

                ipChanged = !m_currentIpSettings.Equals(newIpSettings);

                if (ipChanged)
                {
                    m_currentIpSettings = newIpSettings;
                }
            }

            if (ipChanged)
            {
                // Listeners get a copy, so they cannot alter the stored settings. Both events are
                // raised outside the lock so handlers can call back into this object.
                CallIpSettingsChanged(new IpSettings(newIpSettings));
                UpdateIpAddress(oldIpAddress, newIpAddress);
            }
        }

        public void SetIpAddressToLoopback()
        {
            // This writes into the stored instance without taking the lock and without raising any
            // event.
            m_currentIpSettings.IpAddr = IPAddress.Loopback.ToString();
        }

        private void DetectMultipleOrConflictingIpAddress(IpSettings ipSettings)
        {
            // Any update without a conflict clears the critical flag. That includes the flag set
            // by FixAdapterStatus after it gives up.
            HasCriticalSettingsError = ipSettings.HasIpAddressConflict;
            if (HasCriticalSettingsError)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "IP address conflict detected for {0} IP='{1}'", ConnectionName, ipSettings.UnvalidatedIpAddress);
                LastOperatingSystemSettingsErrorStr = "IP address conflict detected for " + ConnectionName + ", please reconfigure IP settings and restart.";

                CallAdapterSettingsError(LastOperatingSystemSettingsErrorStr);
            }
            else
            {
                LastOperatingSystemSettingsErrorStr = "";
            }

            if (ipSettings.HasMultipleIpAddresses)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "Multiple IP addresses detected for {0} (addresses='{1}')", ConnectionName, ipSettings.UnvalidatedIpAddress);
            }
        }

        private void UpdateIpAddress(string oldIpAddress, string newIpAddress)
        {
            if (newIpAddress != oldIpAddress)
            {
                // Call the delegate outside the lock to avoid deadlocks during fire-up.
                CallIpAddressChanged(oldIpAddress, newIpAddress);
            }
        }

        #endregion Settings Change - Adapter level

        #region Checking and Fixing State
        private void FixAdapterStatus(HwSettings hwSettings)
        {
            // The counter is only ever incremented. Example: calls 1 to 5 attempt repairs, and
            // call 6 marks the adapter InitialisationFailed, which stops further polling.
            if (++m_numberOfInitAttempts > MaxInitAttempts)
            {
                // Giving up on this adapter!!
                State = InitState.InitialisationFailed;
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "FixAdapterStatus: giving up on adapter {0} after {1} initialisation attempts. Settings are: {2}",
                    ConnectionName, MaxInitAttempts, hwSettings);

                HasCriticalSettingsError = true;
                LastOperatingSystemSettingsErrorStr = String.Format(
                    "An error occurred when setting up the {0} network adapter, you must restart the system to clear this problem", ConnectionName);
                CallAdapterSettingsError(LastOperatingSystemSettingsErrorStr);
                return;
            }

            if (hwSettings.Availability != DeviceAvailablity.RunningOrFullPower)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "FixAdapterStatus: adapter {0} has DeviceAvailablity '{1}'", ConnectionName, hwSettings.Availability);
            }
            if (hwSettings.ConfigManagerErrCode != ConfigManagerErrorCode.NoError)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "FixAdapterStatus: adapter {0} has ConfigManagerErrorCode '{1}'", ConnectionName, hwSettings.ConfigManagerErrCode);
            }

            // A disabled device is only re-enabled, with no restart in the same pass. Other error
            // codes are only logged and counted.
            if (hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceIsDisabled)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: re-enabling adapter {0} that is disabled", ConnectionName);

                SetAdapterEnabled(true);
            }
            // Restart in the otherwise to be initialisated state
            // Most of the code below doesn't do anything construction, and many of the device states were added blind to cover them
            // if they happened so please don't think that the logic below makes total sense without help. It's just a best effort...
            else if (hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.DeviceCannotStart
                 || hwSettings.ConfigManagerErrCode == ConfigManagerErrorCode.InvalidOrError)
            {
                // Try to make the state disabled then re-enabled, this often helps...
                if (m_numberOfInitAttempts == 2)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: disabling and re-enabling adapter {0} with error state '{1}'",
                                       ConnectionName, hwSettings.ConfigManagerErrCode);
                    SetAdapterEnabled(false);
                    SetAdapterEnabled(true);
                }

                s_trace.TraceEvent(TraceEventType.Warning, 0, "FixAdapterStatus: trying to re-initialise adapter {0} with error state '{1}'",
                    ConnectionName, hwSettings.ConfigManagerErrCode);

                // Note if DeviceManager think's the device is disabled then we just get a forbidden exception thrown via the
                // IpHelper.NotifyForAddrChange call. There are probably other reasons this call may need to be skipped ...
                ConfigDspAdapter.RestartAdapter(hwSettings.PnpDeviceId);
            }
        }

        private void RefreshAdapterManagementObject()
        {
            try
            {
                if (m_adapterManagementObject == null)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "RefreshAdapterManagementObject: getting new WMI data for {0}", ConnectionName);

                    m_adapterManagementObject = m_adapterWmiConfig.GetHardwareManagementObjectClone();
                }

                // Get reloads the WMI properties. If it throws, the object is disposed and set to
                // null, so the next check fetches a fresh clone instead of reusing a broken one.
                m_adapterManagementObject.Get();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "RefreshAdapterManagementObject for {0} threw {1}", ConnectionName, e);
                if (m_adapterManagementObject != null)
                {
                    m_adapterManagementObject.Dispose();
                    m_adapterManagementObject = null;
                }
            }
        }

        // Once we have got an adapter that is OK add the callback to watch for the settings changing!
        private void ValidateSettings()
        {
            try
            {
                // The watcher is registered before reading the settings, so a change made during
                // the reads still reaches this object.
                SettingsChangeWatcher.Instance.AddChangeReceiver(this);

                // Get the settings and see if they are valid and no errors occurred
                UpdateHwSettings(m_adapterWmiConfig.GetHwSettings());
                // This goes through UpdateIpSettings, so the first real settings run conflict
                // detection and raise the IP events as if they were a change.
                UpdateIpSettings(m_interfaceUtils.GetIpSettings(GuidStr));

                ShowInitialSettingsOnTerminal();
            }
            catch (Exception e)
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "ValidateSettings exception {0}", e);
            }
        }

        // Ensures an adapter starts initialised to a known good state - I.e -- set to an address other than the default IP address of 0.0.0.0
        private string GetValidIpAddress(string newIpAddr)
        {
            // An illegal address, such as one rejected by IsLegalAdapterIpv4Address, is replaced
            // by the default address, so the stored IpAddr is never an invalid string.
            if (!newIpAddr.IsLegalAdapterIpv4Address())
            {
                return m_defaultAdapterIpAddress;
            }
            return newIpAddr;
        }

        #endregion Checking and Fixing State

        #region Call handlers

        // This sends a notification when the Ip address changes, it is often raised more than once without any change
        private void CallIpAddressChanged(string oldIpAddr, string newIpAddr)
        {
            // The delegate is copied to a local first, so a concurrent unsubscribe between the
            // null check and the call cannot cause a null reference.
            var ipAddrChanged = IpAddressChanged;

            if (null != ipAddrChanged)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpAddressChanged event fired {1} => {2}", ConnectionName, oldIpAddr, newIpAddr);
                ipAddrChanged(this, new IpAddressChangeEventArgs(oldIpAddr, newIpAddr));
            }
        }

        // This sends a notification when the Hardware address changes, it is often raised more than once e.g. once for the adapter custom name change, once for the Driver name change
        private void CallHwSettingsChanged(HwSettings settings)
        {
            var hwSettingsChanged = m_hwSettingsChanged;

            if (null != hwSettingsChanged)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} Hardware change event fired", ConnectionName);
                hwSettingsChanged(this, new HwSettingsChangeEventArgs() { NewHwSettings = settings });
            }
        }

        private void CallIpSettingsChanged(IpSettings settings)
        {
            EventHandler<IpSettingsChangeEventArgs> ipSettingsChanged = IpSettingsChanged;

            if (null != ipSettingsChanged)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpSettingsChanged event fired", ConnectionName);
                ipSettingsChanged(this, new IpSettingsChangeEventArgs() { NewIpSettings = settings });
            }
        }

        private void CallAvailabilityChanged(bool availability)
        {
            var availabilityChanged = m_availabilityChanged;

            if (null != availabilityChanged)
            {
                s_trace.TraceEvent(TraceEventType.Information, 0, "Adapter {0} availability change event fired (availability={1})", ConnectionName, availability);
                availabilityChanged(this, new AdapterAvailabilityEventArgs(availability));
            }
        }

        private void CallUserSettingsError(string error)
        {
            var settingsError = UserSettingsError;

            if (null != settingsError)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} UserSettingsError event fired", ConnectionName);
                settingsError(this, error);
            }
        }

        private void CallAdapterSettingsError(string error)
        {
            var settingsError = AdapterSettingsError;

            if (null != settingsError)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} AdapterSettingsError event fired", ConnectionName);
                settingsError(this, error);
            }
        }

        private void CallIpSubnetIsClashingChange()
        {
            var ipSubnetIsClashing = IpSubnetIsClashingChange;

            if (null != ipSubnetIsClashing)
            {
                s_trace.TraceEvent(TraceEventType.Verbose, 0, "Adapter {0} IpSubnetIsClashingChange event fired", ConnectionName);
                ipSubnetIsClashing(this, new TextValueEventArgs(UniqueIdentifier));
            }
        }

        #endregion Call handlers

        #region Error Handling
        private void ReportError(string errStr)
        {
            // The stored text adds the connection name. Subscribers receive that decorated text,
            // while the trace logs the plain message.
            LastUISettingErrorStr = errStr + " (" + ConnectionName + " network interface)";

            s_trace.TraceEvent(TraceEventType.Error, 0, "Adapter {0} UserSettingsError \"{1}\"", ConnectionName, errStr);
            CallUserSettingsError(LastUISettingErrorStr);
        }
        #endregion

        #region Diagnostics Support
        public void WriteConfigToConsole()
        {
            lock (m_settingsChangeLock)
            {
                Console.WriteLine("GUID         : " + UniqueIdentifier);
                Console.WriteLine("GUID         : " + GuidStr);
                Console.WriteLine("InitState    : {0}", State);
                Console.WriteLine("Subnet clash : {0}", IpSubnetIsClashing);
                Console.WriteLine("System Name  : " + ConnectionName);
                Console.WriteLine("Hardware     : " + HardwareName);
                Console.WriteLine("PnP ID       : " + PnpDeviceId);
                Console.WriteLine("Enabled      : " + Enabled.ToString());
                Console.WriteLine("Unique Id    : " + UniqueIdentifier);
                Console.WriteLine("Mode         : {0}", DhcpMode ? "DHCP" : "FIXED");
                Console.WriteLine("Media state  : {0}", MediaConnected ? "Connected" : "Not connected or unknown");
                Console.WriteLine("IP Enabled   : {0}", IpEnabled ? "YES" : "NO");
                Console.WriteLine("IP address   : {0}", IpAddress ?? "none");
                Console.WriteLine("subnet mask  : {0}", SubNetmask ?? "none");
                Console.WriteLine("DNS address  : {0}", DnsAddresses ?? "none");
                Console.WriteLine("Gateway      : {0}", Gateway ?? "none");
                Console.WriteLine("Device info  : \n{0}", CurrentHwSettings);
            }
        }

        public void WriteWmiInfoToConsole()
        {
            m_adapterWmiConfig.WriteWmiHarwareInfoToConsole();
            m_adapterWmiConfig.WriteWmiConfigInfoToConsole();
        }

        public override string ToString()
        {
            return string.Format("{0,14} {1,15} {2} '{3}' '{4}'", GuidStr, IpAddress ?? "No IP Addr",
                MediaConnected ? "   Connected" : "Disconnected", HardwareName, ConnectionName);
        }
        #endregion Diagnostics Support
    }
}
