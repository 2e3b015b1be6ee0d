/*
 * Builds the network configuration page: a dictionary of adapter configurations keyed by unique
 * adapter identifier, plus per-role adapter selection children chosen by hardware platform. The
 * constructor creates only the selection children the current platform needs. OnAdaptersChanged
 * handles events from the settings child and the connection status child. A new adapter list
 * rebuilds the dictionary and replays each role's current selection through
 * UpdateAdapterSelection, while status lists only update LEDs in the existing entries. LoadInScope
 * loads the children and binds the list, status and, on Broadcast, LED controls to their assigner
 * names.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkUtils.Platform;
using PRIRORA.Severity;
using PRIRORA.TalbeVik;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.SystemConfig
{
    using ProcessUtil = PRIRORA.TalbeVik.ProcessUtil;
    public class NetworkConfigViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Both children raise their change events into OnAdaptersChanged, which tells them apart
        /// by event argument type.
        /// </summary>
        private readonly NetworkAdaptersSettingAssignerControlViewModel adapterSettings;
        private readonly NetworkAdaptersConnectionStatusAssignerControlViewModel adaptersConnectionStatus;

        /// <summary>
        /// Null until the first adapter list event arrives; each rebuild replaces the whole
        /// dictionary, whose keys are UniqueAdapterIdentifier values.
        /// </summary>
        private IDictionary<string, NetworkAdapterConfiguration> networkAdapters;

        /// <summary>
        /// The selection fields stay null on platforms whose constructor branch does not create
        /// them, so every use must repeat the same platform test.
        /// </summary>
        private readonly NetworkAdapterSelectionViewModel lanAdapterSelectionViewModel;
        private readonly NetworkAdapterSelectionViewModel dantePrimaryAdapterSelectionViewModel;
        private readonly NetworkAdapterSelectionViewModel danteSecondaryAdapterSelectionViewModel;
        private readonly NetworkAdapterSelectionViewModel ocpPrimaryAdapterSelectionViewModel;
        private readonly NetworkAdapterSelectionViewModel ocpSecondaryAdapterSelectionViewModel;
        private readonly OcpConnectionsViewModel ocpConnectionsViewModel;
        private readonly NetworkAdapterSelectionViewModel meterBridgeAdapterSelectionViewModel;
        private readonly NetworkAdapterSelectionViewModel studioIntegrationAdapterSelectionViewModel;
        /// <summary>
        /// Created only on Broadcast; null elsewhere.
        /// </summary>
        private readonly LedAssignerControlViewModel hasActiveControl;

        private static readonly SeverityTraceSource trace = new SeverityTraceSource(
            "NetworkConfigViewModel",
            SourceLevels.Information);

        public NetworkConfigViewModel()
        {
            // The fields are assigned inside the argument list, so they are set before AddChildren
            // receives them.
            AddChildren(
                adapterSettings = new NetworkAdaptersSettingAssignerControlViewModel(),
                adaptersConnectionStatus = new NetworkAdaptersConnectionStatusAssignerControlViewModel(true));

            AdapterSettings.AdapterListChanged += OnAdaptersChanged;
            AdaptersConnectionStatus.ConnectionStatusListChanged += OnAdaptersChanged;

            // This switch fixes which selection fields are non-null. OnAdaptersChanged,
            // UpdateAdapterSelection and LoadInScope repeat the same platform and file-structure
            // tests and depend on them matching this branch.
            switch (ProcessUtil.HardwarePlatform)
            {
                case HardwarePlatform.mbHcDb:
                    AddChildren(
                            lanAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.Lan.ToString(), true));
                    LanAdapterSelectionViewModel.SelectedAdapterChanged += LanAdapterSelectionChanged;
                    break;

                case HardwarePlatform.Broadcast:
                    AddChildren(
                            lanAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.Lan.ToString(), true),
                            ocpPrimaryAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.OcpPrimary.ToString(), true),
                            dantePrimaryAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.DantePrimary.ToString(), true),
                            danteSecondaryAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.DanteSecondary.ToString(), true),
                            ocpConnectionsViewModel = new OcpConnectionsViewModel(),
                            hasActiveControl = new LedAssignerControlViewModel());

                    // This file-structure test must stay identical to the one in
                    // OnAdaptersChanged; otherwise that handler would read a selection child that
                    // was never created.
                    if (SystemFilePaths.AppProductFileStructure == SystemFilePaths.ProductFileStructure.eTimeAndAttend)
                    {
                        AddChildren(
                            ocpSecondaryAdapterSelectionViewModel = new NetworkAdapterSelectionViewModel(NetAdapterId.OcpSecondary.ToString(), true),
                            studioIntegrationAdapterSelectionViewModel =
                                new NetworkAdapterSelectionViewModel(NetAdapterId.StudioIntegration.ToString(), true));

                        OcpSecondaryAdapterSelectionViewModel.SelectedAdapterChanged += OcpSecondaryAdapterSelectionChanged;
                        StudioIntegrationAdapterSelectionViewModel.SelectedAdapterChanged += StudioIntegrationAdapterSelectionChanged;
                    }
                    LanAdapterSelectionViewModel.SelectedAdapterChanged += LanAdapterSelectionChanged;
                    OcpPrimaryAdapterSelectionViewModel.SelectedAdapterChanged += OcpPrimaryAdapterSelectionChanged;
                    DantePrimaryAdapterSelectionViewModel.SelectedAdapterChanged += DantePrimaryAdapterSelectionChanged;
                    DanteSecondaryAdapterSelectionViewModel.SelectedAdapterChanged += DanteSecondaryAdapterSelectionChanged;
                    break;

                // The meter bridge selection has no role of its own; its handler reports through
                // the Lan role, which UpdateAdapterSelection redirects back to this child on this
                // platform.
                case HardwarePlatform.MeterBridge:
                    AddChildren(
                        meterBridgeAdapterSelectionViewModel = new NetworkAdapterSelectionViewModel("MeterBridge", false));
                    MeterBridgeAdapterSelectionViewModel.SelectedAdapterChanged += MeterBridgeAdapterSelectionChanged;
                    break;

                // An unidentified platform creates no selection children; later adapter list
                // events then rebuild the dictionary but replay no selection.
                default:
                    trace.TraceEvent(TraceEventType.Critical, "Error in constructor: hardware platform not identified");
                    break;
            }
        }

        public NetworkAdaptersSettingAssignerControlViewModel AdapterSettings
        {
            get { return adapterSettings; }
        }

        public NetworkAdaptersConnectionStatusAssignerControlViewModel AdaptersConnectionStatus
        {
            get
            { return adaptersConnectionStatus; }
        }

        /// <summary>
        /// NetworkAdaptersNames is derived from this dictionary, so both names are raised whenever
        /// it is replaced.
        /// </summary>
        public IDictionary<string, NetworkAdapterConfiguration> NetworkAdapters
        {
            get { return networkAdapters; }
            set
            {
                networkAdapters = value;
                OnPropertyChanged("NetworkAdapters");
                OnPropertyChanged("NetworkAdaptersNames");
            }
        }

        /// <summary>
        /// Rebuilt on every read, mapping each adapter's unique identifier to its control panel
        /// name. It returns null rather than an empty map when there are no adapters. ToDictionary
        /// throws if two values share an identifier.
        /// </summary>
        public Dictionary<string, string> NetworkAdaptersNames
        {
            get
            {
                if (NetworkAdapters == null || !NetworkAdapters.Any())
                {
                    trace.TraceEvent(TraceEventType.Information, 0, "Get NetworkAdaptersNames: null or empty");

                    return null;
                }

                return NetworkAdapters.Values.ToDictionary(
                    adapter => adapter.IpSettings.UniqueAdapterIdentifier,
                    adapter => adapter.IpSettings.AdapterControlPanelName);
            }
        }

        /// <summary>
        /// Returns null unless the platform is mbHcDb or Broadcast.
        /// </summary>
        public NetworkAdapterSelectionViewModel LanAdapterSelectionViewModel
        {
            get { return lanAdapterSelectionViewModel; }
        }

        public NetworkAdapterSelectionViewModel DantePrimaryAdapterSelectionViewModel
        {
            get { return dantePrimaryAdapterSelectionViewModel; }
        }

        public NetworkAdapterSelectionViewModel DanteSecondaryAdapterSelectionViewModel
        {
            get
            {
                return danteSecondaryAdapterSelectionViewModel;
            }
        }

        public NetworkAdapterSelectionViewModel OcpPrimaryAdapterSelectionViewModel
        {
            get { return ocpPrimaryAdapterSelectionViewModel; }
        }

        public NetworkAdapterSelectionViewModel OcpSecondaryAdapterSelectionViewModel
        {
            get { return ocpSecondaryAdapterSelectionViewModel; }
        }

        public OcpConnectionsViewModel OcpConnectionsViewModel
        {
            get { return ocpConnectionsViewModel; }
        }

        public NetworkAdapterSelectionViewModel MeterBridgeAdapterSelectionViewModel
        {
            get { return meterBridgeAdapterSelectionViewModel; }
        }

        public NetworkAdapterSelectionViewModel StudioIntegrationAdapterSelectionViewModel
        {
            get { return studioIntegrationAdapterSelectionViewModel; }
        }

        public LedAssignerControlViewModel HasActiveControl
        {
            get { return hasActiveControl; }
        }

        /// <summary>
        /// Children are loaded first, then the map of control builders to assigner names is handed
        /// to the scope in one call.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            LoadAllScopedChildren(assignerScope);

            var d = new Dictionary<IBuildsAssignerControl, string>
                       {
                           { AdapterSettings, "FullAdapterConfigurationList" },
                           { AdaptersConnectionStatus, "FullAdapterConnectionList" }
                       };
            // HasActiveControl is null off Broadcast, and Dictionary.Add would throw
            // ArgumentNullException for a null key, so it is added only on that platform.
            if (ProcessUtil.HardwarePlatform == HardwarePlatform.Broadcast)
            {
                d.Add(HasActiveControl, "HasActiveControl");
            }

            assignerScope.BuildAssignerControls(d);
        }

        /// <summary>
        /// Entry point for both child events: adapter list changes rebuild everything, while status
        /// list changes patch LEDs in place.
        /// </summary>
        private void OnAdaptersChanged(object sender, ValueEventArgs e)
        {
            if (e is IpSettingsListValueEventArgs)
            {
                trace.TraceEvent(TraceEventType.Information, "AdapterSettings_AdapterListChanged invoked with IpSettingsListValueEventArgs");

                // A fresh dictionary is filled and then swapped in, so bindings see one complete
                // replacement instead of partial updates.
                var networkAdapters = new Dictionary<string, NetworkAdapterConfiguration>();
                // Adapters are visited in ExternalConnectionOrder. A status entry found for an
                // adapter is reused, so later LED updates reach the same object held by the status
                // child.
                foreach(var ipSettings in AdapterSettings.AdapterList.OrderBy(item => item.ExternalConnectionOrder))
                {
                    var adapterId = ipSettings.UniqueAdapterIdentifier;
                    // SingleOrDefault throws if the status list has more than one entry for this
                    // adapter; a placeholder status is used when the list is null or has no
                    // entry for it.
                    var connectivityStatusForAdapter =
                        AdaptersConnectionStatus.ConnectionStatusList?.SingleOrDefault(status => status.AssignerUniqueIdentifier == adapterId)
                        ?? new ConnectivityLedControlExtendedViewModel(adapterId);

                    // Add throws ArgumentException if AdapterList holds two entries with the same
                    // identifier.
                    networkAdapters.Add(adapterId, new NetworkAdapterConfiguration(ipSettings, connectivityStatusForAdapter));
                }

                trace.TraceEvent(TraceEventType.Verbose, 0, "AdapterSettings_AdapterListChanged networkAdapters count is {0}", networkAdapters.Count);

                // The property setter raises both change notifications before the selections below
                // are replayed.
                NetworkAdapters = networkAdapters;
                // Each role's current selection text is resolved again against the new dictionary,
                // so every selection child is reinitialised with the new IpSettings and status
                // objects. The sender is passed as null because the call does not come from the
                // child.
                switch (ProcessUtil.HardwarePlatform)
                {
                    case HardwarePlatform.mbHcDb:
                        LanAdapterSelectionChanged(null, LanAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        break;

                    case HardwarePlatform.Broadcast:
                        LanAdapterSelectionChanged(null, LanAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        OcpPrimaryAdapterSelectionChanged(null, OcpPrimaryAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        DantePrimaryAdapterSelectionChanged(null, DantePrimaryAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        DanteSecondaryAdapterSelectionChanged(null, DanteSecondaryAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        if (SystemFilePaths.AppProductFileStructure ==
                            SystemFilePaths.ProductFileStructure.eTimeAndAttend)
                        {
                            OcpSecondaryAdapterSelectionChanged(null, OcpSecondaryAdapterSelectionViewModel.SelectedAdapterName.InputText);
                            StudioIntegrationAdapterSelectionChanged(null, StudioIntegrationAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        }
                        break;
                    // No default branch: on an unidentified platform no selection is replayed.
                    case HardwarePlatform.MeterBridge:
                        MeterBridgeAdapterSelectionChanged(null, MeterBridgeAdapterSelectionViewModel.SelectedAdapterName.InputText);
                        break;

                }
            }
            else if (e is AdaptersConnectionStatusListValueEventArgs args)
            {
                // Each status is applied to an entry already in the dictionary. A status must
                // therefore arrive after the adapter list that contains its identifier, otherwise
                // the lookup fails.
                args.ConnectionStatusList.ForEach(UpdateConnectionStatus);
            }
        }

        /// <summary>
        /// Each handler only maps its selection child to a role; all the work happens in
        /// UpdateAdapterSelection.
        /// </summary>
        private void LanAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.Lan, adapterName);
        }

        private void OcpPrimaryAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.OcpPrimary, adapterName);
        }

        private void OcpSecondaryAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.OcpSecondary, adapterName);
        }

        private void DantePrimaryAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.DantePrimary, adapterName);
        }

        private void DanteSecondaryAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.DanteSecondary, adapterName);
        }

        /// <summary>
        /// Reports through the Lan role; on the MeterBridge platform UpdateAdapterSelection sends
        /// the Lan role to the meter bridge selection child.
        /// </summary>
        private void MeterBridgeAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.Lan, adapterName);
        }

        private void StudioIntegrationAdapterSelectionChanged(object sender, string adapterName)
        {
            UpdateAdapterSelection(NetAdapterId.StudioIntegration, adapterName);
        }

        /// <summary>
        /// The adapter name is used as the dictionary key, that is, a unique adapter identifier. A
        /// null or empty name, a dictionary not built yet, or an unknown key all return without
        /// changing anything. For example, if the LAN selection holds an identifier missing from
        /// the new list, the LAN child keeps its previous initialisation.
        /// </summary>
        private void UpdateAdapterSelection(NetAdapterId adapterToUpdate, string adapterName)
        {
            if (!string.IsNullOrEmpty(adapterName) && networkAdapters != null
                && networkAdapters.TryGetValue(adapterName, out var adapter))
            {
                switch (adapterToUpdate)
                {
                    case NetAdapterId.Lan:
                        // The Lan role is shared: on MeterBridge it targets the meter bridge
                        // selection, on every other platform the LAN selection.
                        if (ProcessUtil.HardwarePlatform == HardwarePlatform.MeterBridge)
                        {
                            MeterBridgeAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                                adapter.ConnectionStatus);
                        }
                        else
                        {
                            LanAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                                adapter.ConnectionStatus);
                        }
                        break;
                    case NetAdapterId.OcpPrimary:
                        OcpPrimaryAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                            adapter.ConnectionStatus);
                        break;
                    case NetAdapterId.OcpSecondary:
                        OcpSecondaryAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                            adapter.ConnectionStatus);
                        break;
                    case NetAdapterId.DantePrimary:
                        DantePrimaryAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                            adapter.ConnectionStatus);
                        break;
                    case NetAdapterId.DanteSecondary:
                        DanteSecondaryAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                            adapter.ConnectionStatus);
                        break;
                    case NetAdapterId.StudioIntegration:
                        StudioIntegrationAdapterSelectionViewModel.InitNetworkAdapterSelection(adapter.IpSettings,
                            adapter.ConnectionStatus);
                        break;
                    // Reached for any NetAdapterId value without a case above; the handlers in
                    // this class only pass roles that are listed.
                    default:
                        throw new ArgumentOutOfRangeException(nameof(adapterToUpdate), adapterToUpdate, null);
                }
            }
        }

        /// <summary>
        /// Indexes the dictionary directly, so the identifier must already be a key and
        /// NetworkAdapters must already be built. The status object updated here is the one stored
        /// during the rebuild.
        /// </summary>
        private void UpdateConnectionStatus(AdapterConnectionStatusLedValueEventArgs status)
        {
            NetworkAdapters[status.AdapterIdentifier]
                .ConnectionStatus.UpdateLedSettings(status.MainColour, status.LedStatus);
        }
    }
}
