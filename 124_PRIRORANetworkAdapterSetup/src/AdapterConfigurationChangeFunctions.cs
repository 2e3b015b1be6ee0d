/*
 * Connects the network adapter configuration objects to the control system. It publishes each
 * adapter's IP settings and link state as two list values, and it checks and applies IP settings
 * requests that arrive through the settings list function. The constructor builds the adapter list
 * through CreateCurrentSetup, which subscribes to each AdapterConfig's change and error events.
 * Those handlers republish the lists and post status bar messages. m_adaptersConfiguration is the
 * shared state: it follows GetAvailableAdapters order and holds null placeholders, so every
 * published list gets an entry for each adapter. On live consoles with embedded hardware,
 * selection controls fill m_selectedAdaptersUniqueIds for adapters that have no configuration, and
 * the live address check falls back to those selections.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.StatusBarLib;
using PRIRORA.UtilsLib;

namespace PRIRORA.NetworkAdapterSetup
{
    /// <summary>
    /// Set up functions to manage modifications to the set of configured network adapters
    /// </summary>
    public class AdapterConfigurationChangeFunctions
    {
        /// <summary>
        /// Address prefix of the Dante primary network, which a configurable adapter may not use within the invalid range
        /// </summary>
        public const string LIVE_DANTE_PRIMARY_INVALID_PREFIX = "172.31.0";

        /// <summary>
        /// Address prefix of the Dante secondary network, which a configurable adapter may not use within the invalid range
        /// </summary>
        public const string LIVE_DANTE_SECONDARY_INVALID_PREFIX = "169.254.0";

        /// <summary>
        /// The lower boundary of the invalid Ip address range
        /// </summary>
        public const int LIVE_INVALID_IP_RANGE_MIN = 0;

        /// <summary>
        /// The upper boundary of the invalid Ip address range
        /// </summary>
        public const int LIVE_INVALID_IP_RANGE_MAX = 16;

        /// <summary>
        /// One trace source shared by all instances of the class.
        /// </summary>
        private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("AdapterConfigurationChangeFunctions", SourceLevels.Information);

        /// <summary>
        /// Adapters in GetAvailableAdapters order. A null entry stands for an identifier that has
        /// no configuration and is published as an "Unknown" entry. Only CreateCurrentSetup
        /// rebuilds this list; both Send methods and the availability handler read it.
        /// </summary>
        private readonly List<AdapterConfig> m_adaptersConfiguration;
        /// <summary>
        /// Publishes the IP settings list. Its last constructor argument is how incoming settings
        /// requests reach AdapterConfigurationChanged.
        /// </summary>
        private readonly AdapterSettingsConfigurationListAssignerFunction m_adapterSettingsListFunction;
        /// <summary>
        /// Publishes the per-adapter link LED list. It is constructed read-only, with no input
        /// callback.
        /// </summary>
        private readonly ReadOnlyAdapterConnectionStatusListAssignerFunction m_adaptersConnectionStatusFunction;
        /// <summary>
        /// Only created for live consoles with embedded network hardware; in every other case it
        /// stays null, which the lookups into it treat as no selection.
        /// </summary>
        private readonly Dictionary<NetAdapterId, string> m_selectedAdaptersUniqueIds;

        /// <summary>
        /// A request is accepted only when a configuration exists for the requested adapter and the
        /// process is in development mode, on a console, or pretending to be on one. The live
        /// family also runs the reserved-range check. Accepted requests return straight after
        /// ConfigureAdapter. Rejected or unidentifiable requests fall through to
        /// SendCurrentIpConfigurationSetup, so the control system gets the adapters' actual
        /// settings back.
        /// </summary>
        private void AdapterConfigurationChanged(IpSettingsValueEventArgs ipArgs)
        {
             AdapterConfig adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(ipArgs.UniqueAdapterIdentifier);

            // The null check here means the later adapterConfig.HardwareDetected reads happen only
            // when a configuration exists.
            bool areaControlChange = adapterConfig != null
                                     && (UtilsLib.ProcessUtil.IsInDevelopmentMode || TempestUtils.ProcessUtil.IsOnAConsole || TempestUtils.ProcessUtil.PretendOnAConsole);

            if (Options.Options.IsLiveFamily)
            {
                // Order matters: IpSettingsStringsValid runs before
                // ConfigurableLiveAdapterAddressIsValid, which parses the last octet of the
                // address with int.Parse.
                if (areaControlChange && adapterConfig.HardwareDetected && IpSettingsStringsValid(ipArgs) && ConfigurableLiveAdapterAddressIsValid(ipArgs, adapterConfig))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "IP Settings change attempt for {0} with \"{1}\"", 
                        adapterConfig.ConnectionName, ipArgs);

                    ConfigureAdapter(ipArgs, adapterConfig);
                    return;
                }
                else
                {
                    // adapterConfig may be null here, hence the "Unknown" fallback name in both
                    // messages.
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to change settings on adapter {0} with {1} :",
                        adapterConfig != null ? adapterConfig.ConnectionName : "Unknown", ipArgs);

                    StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Could not complete an IP settings change on " + (adapterConfig != null ? adapterConfig.ConnectionName : "Unknown") + " interface"));
                }
            }
            else if (Options.Options.IsBroadcastFamily)
            {
                // Broadcast consoles use the same gating but skip the reserved-range check.
                if (areaControlChange && adapterConfig.HardwareDetected && IpSettingsStringsValid(ipArgs))
                {
                    s_trace.TraceEvent(TraceEventType.Information, 0, "IP Settings change attempt for {0} with \"{1}\"",
                        adapterConfig.ConnectionName, ipArgs);

                    ConfigureAdapter(ipArgs, adapterConfig);
                    return;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Unable to change settings on adapter {0} with {1} :",
                        adapterConfig != null ? adapterConfig.ConnectionName : "Unknown", ipArgs);

                    StatusBar.SendErrorMessage(new ErrorMsgEventArgs("Could not complete an IP settings change on " + (adapterConfig != null ? adapterConfig.ConnectionName : "Unknown") + " interface"));
                }
            }
            else
            {
                // For neither family, nothing is applied and no status bar message is sent. A
                // warning is traced only when the hardware platform is not a PC.
                if (TalbeVik.ProcessUtil.HardwarePlatform != HardwarePlatform.Pc)
                {
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "Cannot set IP settings: unable to identify family type");
                }
            }

            // Every path that did not apply the settings reaches this line, so the control
            // system's view is reset to the adapters' real settings.
            SendCurrentIpConfigurationSetup();
        }

        /// <summary>
        /// All three strings must pass. The address gets the stricter adapter-legality check, while
        /// the mask and gateway only need to be well-formed IPv4 strings.
        /// </summary>
        private bool IpSettingsStringsValid(IpSettingsValueEventArgs e)
        {
            return
                IpAddressUtils.IsLegalAdapterIpv4Address(e.IpAddress) &&
                IpAddressUtils.ValidIpv4String(e.SubnetMask) &&
                IpAddressUtils.ValidIpv4String(e.Gateway);
        }

        /// <summary>
        /// Each reserved adapter's unique identifier comes from its configuration, or from the live
        /// selection dictionary when no configuration exists. The checks run in order. A missing
        /// OcpPrimary identifier rejects the request. The OcpPrimary adapter itself and any DHCP
        /// request are accepted. An address in the OCP block is rejected for any other adapter. The
        /// Dante checks come last, and a missing Dante identifier rejects the request for every
        /// adapter, even one unrelated to Dante.
        /// </summary>
        private bool ConfigurableLiveAdapterAddressIsValid(IpSettingsValueEventArgs e, AdapterConfig adapterConfig)
        {
            AdapterConfig ocpPrimaryAdapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.OcpPrimary);
            // m_selectedAdaptersUniqueIds is null outside live embedded hardware, so the
            // null-conditional yields null and the request is rejected below.
            string strOcpPrimaryAdapterUniqueIdentifier = ocpPrimaryAdapterConfig == null
                ? m_selectedAdaptersUniqueIds?.TryGetValueOrDefault(NetAdapterId.OcpPrimary)
                : ocpPrimaryAdapterConfig.UniqueIdentifier;

            // An empty string is the placeholder stored before a user picks an adapter, so an
            // OcpPrimary with no selection also rejects here.
            if (string.IsNullOrEmpty(strOcpPrimaryAdapterUniqueIdentifier))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "OcpPrimary unique identifier is not available");
                return false;
            }

            // permit a change to the primary OCP adapter
            if (string.Equals(e.UniqueAdapterIdentifier, strOcpPrimaryAdapterUniqueIdentifier, StringComparison.OrdinalIgnoreCase))
            {
                // The comparison ignores case, so an identifier that differs only in letter case
                // still counts as the OcpPrimary adapter.
                return true;
            }

            // permit a switch to DHCP mode (as there is no adapter settings to match)
            if (e.Mode == AdapterAddressMode.DHCP)
            {
                // DHCP requests return before the address is parsed, so their IpAddress string is
                // never inspected.
                return true;
            }

            //
            // Work out if the last octet of our adapter is part of the invalid range of numbers
            //
            int x = int.Parse(e.IpAddress.Substring(e.IpAddress.LastIndexOf('.') + 1));
            bool invalidRange = x >= LIVE_INVALID_IP_RANGE_MIN && x <= LIVE_INVALID_IP_RANGE_MAX;
            // Builds the ".0/16" suffix, which is used only in the status bar messages below.
            var invalidRangeString = "." + LIVE_INVALID_IP_RANGE_MIN.ToString() + "/" + LIVE_INVALID_IP_RANGE_MAX.ToString();

            //
            // Filter on the prefix, and apply the last octet check
            //
            if (e.IpAddress.StartsWith("198.51.100.1") && invalidRange)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "Cannot set IP settings to same IP subnet as OCP on adapter {0} ({1})", 
                    adapterConfig.ConnectionName, e);

                StatusBar.SendErrorMessage(new ErrorMsgEventArgs(
                    "Cannot set IP address of " + adapterConfig.ConnectionName + 
                    " adapter to within the OCP network (198.51.100.1" + invalidRangeString + ")"));
                // This specific message goes to the status bar here, and the caller's generic
                // failure message follows it.
                return false;
            }

            AdapterConfig dantePrimaryAdapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.DantePrimary);
            // Same lookup as for OcpPrimary, now for DantePrimary.
            string strDantePrimaryAdapterUniqueIdentifier = dantePrimaryAdapterConfig == null
                ? m_selectedAdaptersUniqueIds?.TryGetValueOrDefault(NetAdapterId.DantePrimary)
                : dantePrimaryAdapterConfig.UniqueIdentifier;

            if (string.IsNullOrEmpty(strDantePrimaryAdapterUniqueIdentifier))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "DantePrimary unique identifier is not available");
                return false;
            }

            // This fires only when the adapter being changed is the DantePrimary adapter itself,
            // its new address begins with the primary prefix, and its last octet is in 0..16.
            if (string.Equals(e.UniqueAdapterIdentifier, strDantePrimaryAdapterUniqueIdentifier, StringComparison.OrdinalIgnoreCase)
                && e.IpAddress.StartsWith(LIVE_DANTE_PRIMARY_INVALID_PREFIX) && invalidRange)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "Cannot set IP settings to same IP subnet as DantePrimary on adapter {0} ({1})",
                    adapterConfig.ConnectionName, e);

                StatusBar.SendErrorMessage(new ErrorMsgEventArgs(
                    "Cannot set IP address of " + adapterConfig.ConnectionName +
                    " adapter to within the Dante Primary network (172.31.0" + invalidRangeString + ")"));
                return false;
            }

            AdapterConfig danteSecondaryAdapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(NetAdapterId.DanteSecondary);
            string strDanteSecondaryAdapterUniqueIdentifier = danteSecondaryAdapterConfig == null
                ? m_selectedAdaptersUniqueIds?.TryGetValueOrDefault(NetAdapterId.DanteSecondary)
                : danteSecondaryAdapterConfig.UniqueIdentifier;

            if (string.IsNullOrEmpty(strDanteSecondaryAdapterUniqueIdentifier))
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "DanteSecondary unique identifier is not available");
                return false;
            }

            if (string.Equals(e.UniqueAdapterIdentifier, strDanteSecondaryAdapterUniqueIdentifier, StringComparison.OrdinalIgnoreCase)
                && e.IpAddress.StartsWith(LIVE_DANTE_SECONDARY_INVALID_PREFIX) && invalidRange)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0,
                    "Cannot set IP settings to same IP subnet as DanteSecondary on adapter {0} ({1})",
                    adapterConfig.ConnectionName, e);

                StatusBar.SendErrorMessage(new ErrorMsgEventArgs(
                    "Cannot set IP address of " + adapterConfig.ConnectionName +
                    " adapter to within the Dante Secondary network (169.254.0" + invalidRangeString + ")"));
                return false;
            }

            // Reached when no rule rejected the request, including addresses with a Dante prefix
            // on adapters other than the matching Dante one.
            return true;
        }

        /// <summary>
        /// Each change handler republishes only the list its change affects: hardware changes
        /// update link state, and the others update IP settings.
        /// </summary>
        private void AdapterConfigOnIpAddressChanged(object sender, IpAddressChangeEventArgs e)
        {
            SendCurrentIpConfigurationSetup();
        }

        /// <summary>
        /// Apart from the constructor, this is the only place the class sends the connection LED
        /// list.
        /// </summary>
        private void AdapterConfigOnHwSettingsChanged(object sender, HwSettingsChangeEventArgs e)
        {
            SendCurrentConnectionSetup();
        }

        private void AdapterConfigOnSettingsChanged(object sender, IpSettingsChangeEventArgs e)
        {
            SendCurrentIpConfigurationSetup();
        }

        /// <summary>
        /// Every adapter flagged with a critical settings error has its last OS error string
        /// reported. Each report also republishes, and one final republish follows, so the IP list
        /// can be sent several times per event.
        /// </summary>
        private void AdapterConfigOnAvailabilityChanged(object sender, AdapterAvailabilityEventArgs e)
        {
            foreach (AdapterConfig config in m_adaptersConfiguration)
            {
                if (config != null && config.HasCriticalSettingsError)
                {
                    // Passes this as sender; the handler ignores the sender.
                    AdapterConfigOnAdapterSettingsError(this, config.LastOperatingSystemSettingsErrorStr);
                }
            }

            SendCurrentIpConfigurationSetup();
        }

        private void AdapterConfigOnAdapterSettingsError(object sender, string systemSettingError)
        {
            StatusBar.SendErrorMessage(new ErrorMsgEventArgs(systemSettingError));
            SendCurrentIpConfigurationSetup();
        }

        private void AdapterConfigOnUserSettingsError(object sender, string lastUISettingErrorStr)
        {
            StatusBar.SendErrorMessage(new ErrorMsgEventArgs(lastUISettingErrorStr));
            SendCurrentIpConfigurationSetup();
        }

        /// <summary>
        /// The event's text value is used as the adapter's unique identifier to look the
        /// configuration up again, rather than using sender.
        /// </summary>
        private void AdapterConfigOnIpSubnetIsClashingChange(object sender, TextValueEventArgs adapterUniqueValueArgs)
        {
            AdapterConfig adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterUniqueValueArgs.TxtValue);

            if (adapterConfig.IpSubnetIsClashing)
            {
                // When a clash is set, the adapter's own error text goes to the status bar as an
                // error. When it clears, a plain status message names the adapter.
                StatusBar.SendErrorMessage(new ErrorMsgEventArgs(adapterConfig.IpSubnetClashErrorStr));
            }
            else
            {
                StatusBar.SendMessage(new StatusMsgEventArgs("Subnet clash now resolved for " + adapterConfig.ConnectionName + " adapter"));
            }

            SendCurrentIpConfigurationSetup();
        }

        /// <summary>
        /// Create the current setup(s) ready for send to a control system
        /// </summary>
        private void CreateCurrentSetup()
        {
            // First clear down any AdapterConfig instances held over from the last CreateCurrentSetup call
            AdapterEventsUnsubscribeAndClear();

            // Unsubscribing first stops a rebuild from attaching a second copy of each handler to
            // adapters already in the list. Each identifier below yields exactly one list entry,
            // real or null, so list positions match GetAvailableAdapters.
            List<string> adapters = GetAvailableAdapters();

            foreach (string str in adapters)
            {
                AdapterConfig adapterConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(str);

                if (adapterConfig != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "CreateCurrentSetup: add valid adapter configuration for {0}", str);

                    // Only hook up the AvailabilityChanged event if this is a functioning adapter
                    adapterConfig.AvailabilityChanged += AdapterConfigOnAvailabilityChanged;

                    // These seven subscriptions are mirrored one for one in
                    // AdapterEventsUnsubscribeAndClear, and any handler added here must be
                    // detached there too.
                    adapterConfig.IpSettingsChanged += AdapterConfigOnSettingsChanged;
                    adapterConfig.IpAddressChanged += AdapterConfigOnIpAddressChanged;

                    adapterConfig.HwSettingsChanged += AdapterConfigOnHwSettingsChanged;
                    adapterConfig.UserSettingsError += AdapterConfigOnUserSettingsError;
                    adapterConfig.AdapterSettingsError += AdapterConfigOnAdapterSettingsError;

                    adapterConfig.IpSubnetIsClashingChange += AdapterConfigOnIpSubnetIsClashingChange;

                    // actual adapter configuration
                    m_adaptersConfiguration.Add(adapterConfig);
                }
                else
                {
                    // assert - this would always mean a bug in the GetAvailableAdapters function
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "CreateCurrentSetup: adapter configuration for {0} is null", str);

                    // keep a placeholder entry for the adapter
                    m_adaptersConfiguration.Add(null);
                }
            }
        }

        /// <summary>
        /// Send the current hardware connection setup
        /// </summary>
        void SendCurrentConnectionSetup()
        {
            List<AdapterConnectionStatusLedValueEventArgs> connectionStatuses = new List<AdapterConnectionStatusLedValueEventArgs>();

            // One try spans the whole loop, so an exception on any adapter stops the loop, and the
            // entries built so far are still sent.
            try
            {
                foreach (AdapterConfig adapterConfig in m_adaptersConfiguration)
                {
                    AdapterConnectionStatusLedValueEventArgs connectionStatus = new AdapterConnectionStatusLedValueEventArgs();

                    if (adapterConfig != null)
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendCurrentConnectionSetup: sending configuration for {0}", adapterConfig.UniqueIdentifier);

                        // The LED is On when the hardware settings report media connected, and Off
                        // otherwise.
                        connectionStatus.SetLedValueEventArgs(adapterConfig.CurrentHwSettings.BoolMediaConnectionStatus ? LedValueEventArgs.On : LedValueEventArgs.Off);
                        connectionStatus.SetAdapterIdentifier(adapterConfig.UniqueIdentifier);
                    }
                    else
                    {
                        s_trace.TraceEvent(TraceEventType.Warning, 0, "SendCurrentConnectionSetup: adapter configuration is null. Sending default AdapterConnectionStatusLedValueEventArgs");
                        // A null placeholder becomes an "Unknown" entry with the LED Off, so the
                        // list still holds an entry for each adapter.
                        connectionStatus.SetAdapterIdentifier("Unknown");
                        connectionStatus.SetLedValueEventArgs(LedValueEventArgs.Off);
                    }

                    connectionStatuses.Add(connectionStatus);
                }
            }
            catch (Exception ex)
            {
                s_trace.TraceEvent(TraceEventType.Warning, 0, "SendCurrentConnectionSetup: {0}", ex);
            }

            // Sent even after an exception or when the list is empty.
            m_adaptersConnectionStatusFunction.SendValue(connectionStatuses);
        }

        /// <summary>
        /// Send the current Ip configuration setup
        /// </summary>
        void SendCurrentIpConfigurationSetup()
        {
            List<IpSettingsValueEventArgs> ipSettings = new List<IpSettingsValueEventArgs>();

            foreach (AdapterConfig adapterConfig in m_adaptersConfiguration)
            {
                if (adapterConfig != null)
                {
                    // Unlike the connection list, the try here is per adapter. An adapter whose
                    // properties throw is traced and left out, so this list can be shorter than
                    // m_adaptersConfiguration.
                    try
                    {
                        s_trace.TraceEvent(TraceEventType.Verbose, 0, "SendCurrentIpConfigurationSetup: sending configuration for {0}",
                            adapterConfig.UniqueIdentifier);

                        // Mode maps the adapter's DhcpMode flag to DHCP or Fixed, and
                        // ConfigurationErrorString carries the subnet clash text.
                        var ipSettingsValueEventArgs = new IpSettingsValueEventArgs
                        {
                            UniqueAdapterIdentifier = adapterConfig.UniqueIdentifier,
                            ConnectionName = adapterConfig.ConnectionName,
                            Mode = adapterConfig.DhcpMode ? AdapterAddressMode.DHCP : AdapterAddressMode.Fixed,
                            IpAddress = adapterConfig.IpAddress,
                            SubnetMask = adapterConfig.SubNetmask,
                            Gateway = adapterConfig.Gateway,
                            ConfigurationErrorString = adapterConfig.IpSubnetClashErrorStr,
                            ExternalConnectionOrder = adapterConfig.AdapterPcbOrder
                        };

                        ipSettings.Add(ipSettingsValueEventArgs);
                        // continue skips the default block below, so only null placeholders reach
                        // it.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        s_trace.TraceEvent(TraceEventType.Error, 0, "SendCurrentIpConfigurationSetup: {0}", ex);
                        continue;
                    }
                }

                {
                    // Default field list ["UniqueAdapterIdentifier", "ConfigurationErrorString"]
                    // indicates a hardware not found state with a specific error message.
                    var ipSettingsValueEventArgs = new IpSettingsValueEventArgs
                    {
                        UniqueAdapterIdentifier = "Unknown",
                        ConfigurationErrorString = "Hardware not found"
                    };
                    s_trace.TraceEvent(TraceEventType.Warning, 0, "SendCurrentIpConfigurationSetup: adapter configuration for is null. Sending default IpSettingsValueEventArgs");

                    ipSettings.Add(ipSettingsValueEventArgs);
                }
            }

            // The whole list goes out in one send. With no adapters it is empty.
            m_adapterSettingsListFunction.SendValue(ipSettings);
        }

        /// <summary>
        /// Collate the available adapters
        /// </summary>
        /// <returns>List of available adapters</returns>
        List<string> GetAvailableAdapters()
        {
            // Starts empty so the caller gets an empty list when neither adapter source exists.
            List<string> adapters = new List<string>();

            if (Singleton<NetworkAdapters>.Instance.SolsaAdapters != null)
            {
                // SOLSA adapters take precedence; embedded adapters are used only when the SOLSA
                // source is null.
                adapters = Singleton<NetworkAdapters>.Instance.SolsaAdapters.AvailableAdaptersUniqueIdentifiers.ToList();
            }
            else if (Singleton<NetworkAdapters>.Instance.EmbeddedAdapters != null)
            {
                adapters = Singleton<NetworkAdapters>.Instance.EmbeddedAdapters.AvailableAdaptersUniqueIdentifiers.ToList();
            }
            else
            {
                s_trace.TraceEvent(TraceEventType.Error, 0, "Unable to identify a valid adapter hardware instance");
            }

            return adapters;
        }

        /// <summary>
        /// Configure the designated network adapter per the IpSettings
        /// </summary>
        /// <param name="args">IpSettings</param>
        /// <param name="adapterConfig">configuration to receive change</param>
        void ConfigureAdapter(IpSettingsValueEventArgs args, AdapterConfig adapterConfig)
        {
            // A DHCP request on an adapter not already in DHCP switches the mode and returns
            // without touching the gateway.
            if ((args.Mode == AdapterAddressMode.DHCP) && !adapterConfig.DhcpMode)
            {
                adapterConfig.SetDhcpMode();

                return;
            }

            if (args.Mode == AdapterAddressMode.Fixed)
            {
                // object.Equals compares the strings by value and treats two nulls as equal. If
                // the address or mask differs, both are sent through GetValidatedIpString, and its
                // validity flag is discarded.
                if ( (!Equals(args.IpAddress, adapterConfig.IpAddress)) || (!Equals(args.SubnetMask, adapterConfig.SubNetmask)))
                {
                    adapterConfig.SetFixedMode(IpAddressUtils.GetValidatedIpString(args.IpAddress, out bool _), IpAddressUtils.GetValidatedIpString(args.SubnetMask, out bool _));
                }
                else 
                {
                    if (adapterConfig.DhcpMode)
                        adapterConfig.SetFixedMode(null, null);
                }

                // The gateway is compared and set on its own. On an adapter already in fixed mode,
                // a request that changes only the gateway skips both SetFixedMode calls.
                if (!Equals(args.Gateway, adapterConfig.Gateway))
                {
                    adapterConfig.SetFixedGateway(args.Gateway);
                }
            }
            else
            {
                // Reached for a DHCP request on an adapter already in DHCP, or for any other mode
                // value. Nothing is changed, and the current settings are republished. A Fixed
                // request that changes nothing sends nothing.
                SendCurrentIpConfigurationSetup();
            }
        }

        /// <summary>
        /// Unsubscribe the AdapterConfig instances used by this class, and clear the associated list
        /// </summary>
        void AdapterEventsUnsubscribeAndClear()
        {
            // Detaches all seven handlers that CreateCurrentSetup attached, skipping null
            // placeholders. It then empties the list so the next CreateCurrentSetup starts from
            // nothing.
            foreach (AdapterConfig config in m_adaptersConfiguration)
            {
                if (config != null)
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "AdapterEventsUnsubscribeAndClear. Clearing for {0}",
                        config.UniqueIdentifier);

                    config.AvailabilityChanged -= AdapterConfigOnAvailabilityChanged;
                    config.IpSettingsChanged -= AdapterConfigOnSettingsChanged;
                    config.IpAddressChanged -= AdapterConfigOnIpAddressChanged;
                    config.HwSettingsChanged -= AdapterConfigOnHwSettingsChanged;
                    config.UserSettingsError -= AdapterConfigOnUserSettingsError;
                    config.AdapterSettingsError -= AdapterConfigOnAdapterSettingsError;
                    config.IpSubnetIsClashingChange -= AdapterConfigOnIpSubnetIsClashingChange;
                }
                else
                {
                    s_trace.TraceEvent(TraceEventType.Verbose, 0, "AdapterEventsUnsubscribeAndClear: null configuration");
                }
            }

            m_adaptersConfiguration.Clear();
        }

        /// <summary>
        /// Create control assignments for live to enable users to pick an adapter from a drop down list
        /// </summary>
        /// <param name="adapterIdArray"></param>
        void CreateLiveAdapterSelectionChangeAssignerControls(IEnumerable<NetAdapterId> adapterIdArray)
        {
            // Null or empty input creates no selection controls and leaves the dictionary empty.
            // Any reserved adapter that lacks a configuration then stays unresolved, and
            // ConfigurableLiveAdapterAddressIsValid rejects requests.
            if (adapterIdArray == null || !adapterIdArray.Any())
            {
                s_trace.TraceEvent(TraceEventType.Error, 0,
                    "CreateLiveAdapterSelectionChangeAssignerControls invoked with empty NetAdapterId list parameter, selection functions not created");
                return;
            }

            foreach (NetAdapterId adapterOrder in adapterIdArray)
            {
                // Adapters that have a configuration need no selection, because the validation
                // reads their identifier from the configuration directly.
                AdapterConfig aConfig = Singleton<NetworkAdapters>.Instance.GetAdapterConfig(adapterOrder);

                if (aConfig == null)
                {
                    // no hardware for the adapter, create an adapter selection control
                    m_selectedAdaptersUniqueIds.Add(adapterOrder, string.Empty);

                    // The empty string recorded just above means nothing is selected until the
                    // control reports a choice. Dictionary.Add throws if the same id appears twice
                    // in adapterIdArray.
                    var autoEventAssignerControl = new AutoEventAssignerControl("Automatic", AssignerRegularity.Automatic, 0, 0);
                    // The lambda captures the loop variable, and C# foreach gives each iteration
                    // its own copy, so each control updates the entry for its own id.
                    autoEventAssignerControl.DisplayChanged +=
                        (sender, e) => AdapterSelectionControlOnDisplayChanged(sender, e, adapterOrder);

                    // The control is assigned under the name "<id> AdapterSelection" at the
                    // location that adapterOrder.GetAssignerFunctionLocation() returns.
                    AssignerLib.Assigner.TheAssigner.AssignByName(autoEventAssignerControl,
                        adapterOrder + " AdapterSelection",
                        AssignerRegularity.Actual,
                        0, 0,
                        adapterOrder.GetAssignerFunctionLocation());
                }
            }
        }

        private void AdapterSelectionControlOnDisplayChanged(object sender, ValueEventArgs e, NetAdapterId id)
        {
            // Non-text values store the empty string, which the validation treats as no selection.
            // The indexer overwrites, so only the latest selection is kept.
            m_selectedAdaptersUniqueIds[id] = e is TextValueEventArgs txtArgs ? txtArgs.TxtValue : string.Empty;
            s_trace.TraceEvent(TraceEventType.Information, 0, "AdapterSelectionControlOnDisplayChanged for {0} with value {1}.", 
                id, m_selectedAdaptersUniqueIds[id]);
        }

        /// <summary>
        /// Generate the Assigner functions associated with the provided list of network adapters. Required to open
        /// these functions to internal SOLSA control system access
        /// </summary>
        /// <param name="adapterIdArray">An enumerable list of network adapter IDs</param>
        public AdapterConfigurationChangeFunctions(IEnumerable<NetAdapterId> adapterIdArray = null)
        {
            // Both functions must exist before CreateCurrentSetup and the two sends, which call
            // their SendValue. Passing AdapterConfigurationChanged here as the last argument is
            // the only place this class hands out that private method.
            m_adapterSettingsListFunction = new AdapterSettingsConfigurationListAssignerFunction("AdaptersList", AssignerRegularity.Actual, 0, 0, new IpSettingsListValueEventArgs(),
                null, AdapterConfigurationChanged);
            m_adaptersConnectionStatusFunction = new ReadOnlyAdapterConnectionStatusListAssignerFunction("AdaptersConnectionStatusList", AssignerRegularity.Actual, 0, 0, new AdaptersConnectionStatusListValueEventArgs(), null);

            // Created before CreateCurrentSetup, which clears and fills it.
            m_adaptersConfiguration = new List<AdapterConfig>();

            CreateCurrentSetup();

            // First publish of both lists, right after the adapter set is built.
            SendCurrentIpConfigurationSetup();
            SendCurrentConnectionSetup();

            // The selection dictionary is created only here, after the first sends. Outside live
            // consoles with embedded hardware it stays null and adapterIdArray is ignored.
            if (Options.Options.IsLiveFamily && TempestUtils.ProcessUtil.HasEmbeddedNetworkHardware)
            {
                m_selectedAdaptersUniqueIds = new Dictionary<NetAdapterId, string>();
                CreateLiveAdapterSelectionChangeAssignerControls(adapterIdArray);
            }
        }
    }
}
