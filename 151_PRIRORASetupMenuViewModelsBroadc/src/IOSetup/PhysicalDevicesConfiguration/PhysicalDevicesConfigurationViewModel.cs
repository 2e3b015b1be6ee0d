/*
 * Keeps each IONet remote device linked to the view model of the physical device it corresponds
 * to, found either in the Dante device registry or among SDP devices. The constructor registers
 * the supported classification handlers, starts the SDP monitor, creates the Dante environment,
 * subscribes to change events from the registry, the remote device list and the SDP monitor, and
 * then runs a first full match. Every match runs on a background task and writes each remote
 * device's ActualDeviceViewModel back through UpdateUI. The view model also republishes the Dante
 * device list sorting setting as SortingType and raises SortingTypeChanged when that setting
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading.Tasks;
using SetupMenu.ViewModels.Broadcast;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.GenericDanteDevice.ViewModels;
using PRIRORA.GPIO32.ViewModels;
using PRIRORA.Severity;
using PRIRORA.DanteHC.ViewModels;
using PRIRORA.DanteStageBoxGUI.ViewModels;
using PRIRORA.IODevice.ClientControl;
using PRIRORA.IONet.ViewModels;
using PRIRORA.IONet.ViewModels.Remotes;
using PRIRORA.MadiBridge.ViewModels;
using PRIRORA.NetworkTypes.Enums;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.RedNetStageBox.ViewModels;
using PRIRORA.SB_16_12.ViewModels;
using PRIRORA.SB_32_24.ViewModels;
using PRIRORA.VelneVio.ViewModels;
using PRIRORA.RenveliaWirelessStagebox.ViewModels;
using PRIRORA.RalneRen.Platform.SettingsViewer;
using PRIRORA.DraneNo.IODevice.ViewModels;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.SystemCapabilities;
using PRIRORA.A16_D16.ViewModels;
using PRIRORA.A32.ViewModels;
using PRIRORA.D64.ViewModels;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.IOSetup.PhysicalDevicesConfiguration
{
    public class PhysicalDevicesConfigurationViewModel : ContainerViewModel
    {
        #region Class members 

        private static readonly SeverityTraceSource _logger = new SeverityTraceSource("PhysicalDevicesConfigurationViewModel");

        private RemoteDevicesViewModel _ioNetRemoteDevices;

        private readonly DanteEnvironmentViewModel _danteEnvironment;

        public IsDanteEnabledViewModel IsDanteEnabled
        {
            get { return IsDanteEnabledViewModel.Instance; }
        }

        public RemoteDevicesViewModel IoNetRemoteDevices
        {
            get { return _ioNetRemoteDevices; }
            private set { _ioNetRemoteDevices = value; }
        }

        public DanteEnvironmentViewModel DanteEnvironment
        {
            get { return _danteEnvironment; }
        }

        #endregion

        #region Constructor

        public PhysicalDevicesConfigurationViewModel(RemoteDevicesViewModel ioNetRemoteDevices)
        {
            IoNetRemoteDevices = ioNetRemoteDevices;

            // Runs before the Dante environment is created, so the registered handlers are already
            // in place when it starts.
            InitialiseSupportedDeviceClassifications();

            AddChildren(_danteEnvironment = new DanteEnvironmentViewModel());

            DanteEnvironment.DanteDevicesRegistry.ValidDevicesCollectionChanged += DeviceRegistry_ValidDevicesCollectionChanged;
            IoNetRemoteDevices.DevicesCollectionChanged += IoNetRemoteDevices_DevicesCollectionChanged;
            SdpDeviceMonitor.Instance.SdpDevicesChanged += SdpDeviceMonitor_SdpDevicesChanged;

            // The sorting setting may be absent; then no change notification is hooked and
            // SortingType reports the enum default.
            var settingsViewer = SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting;
            if (settingsViewer != null)
            {
                settingsViewer.ValueChanged += SortingTypeSetting_ValueChanged;
            }

            // The initial full match covers devices already present, since the subscriptions above
            // only report later changes.
            MatchDeviceVMsToRemoteDevices();
        }

        

        /// <summary>
        /// Initialise the classification handlers for each of our supported device classifications
        /// </summary>
        private void InitialiseSupportedDeviceClassifications()
        {
            // Registers one handler per supported classification with the shared container
            // singleton.
            ClassificationHandlerContainer.Instance.RegisterClassificationsHandlers(
                new GenericDanteDeviceClassificationHandler(),
                new MadiBridgeClassificationHandler(),
                new DanteHcClassificationHandler(),
                new DanteHcSrcClassificationHandler(),
                new SixteenInStageBoxClassificationHandler(),
                new CompensatedSixteenInStageBoxViewModel.ClassificationHandler(),
                new EightInOutStageBoxClassificationHandler(),
                new CompensatedEightInOutStageBoxViewModel.ClassificationHandler(),
                new SB_16_12_A_ClassificationHandler(),
                new SB_16_12_B_ClassificationHandler(),
                new SB_32_24_A_ClassificationHandler(),
                new SB_32_24_B_ClassificationHandler(),
                new A16_D16_ClassificationHandler(),
                new A32_ClassificationHandler(),
                new D64_ClassificationHandler(),
                new GPIO32_ClassificationHandler(),
                new ANI22_ClassificationHandler(),
                new ANI4IN_ClassificationHandler(),
                new AD4D_ClassificationHandler(),
                new AD4Q_ClassificationHandler(),
                new ULXD4D_ClassificationHandler(),
                new ULXD4Q_ClassificationHandler(),
                new MP8R_ClassificationHandler());

            new RemoteDeviceClassificationMonitor();

            SdpDeviceMonitor.Instance.Initialise();
        }

        #endregion

        #region Matching Device VMs

        /// <summary>
        /// Full rematch. For every remote device, the first Dante registry view model with an equal
        /// classification wins. Otherwise the SDP device matching its classification and domain
        /// name is used, and with neither the link is cleared to null. Runs on a thread-pool task,
        /// and any exception is logged and ends the pass, leaving already processed devices with
        /// their new link.
        /// </summary>
        private void MatchDeviceVMsToRemoteDevices()
        {
            Task.Run(
                () =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName(GetType() + ".MatchDeviceVMsToRemoteDevices");

                            // Iterates what GetDevicesCopy returns, not the live device
                            // collection.
                            var remoteDevices = IoNetRemoteDevices.GetDevicesCopy();

                            foreach (var remoteDevice in remoteDevices)
                            {
                                var currentMatchingDanteDevice = DanteEnvironment.DanteDevicesRegistry.All.FirstOrDefault(current => current.IsClassificationEqual(remoteDevice));

                                if (currentMatchingDanteDevice != null)
                                {
                                    // Each assignment is handed to UpdateUI instead of being set
                                    // directly from this background task; false is the
                                    // useRenderPriority flag, as named in
                                    // SortingTypeSetting_ValueChanged.
                                    UpdateUI(() => remoteDevice.ActualDeviceViewModel = currentMatchingDanteDevice, false);
                                }
                                else
                                {
                                    var matchingSdpDevice = SdpDeviceMonitor.Instance.GetMatchingSdpDeviceViewModel(remoteDevice.Classification, remoteDevice.DeviceDomain.Name);
                                    if (matchingSdpDevice != null)
                                    {
                                        UpdateUI(() => remoteDevice.ActualDeviceViewModel = matchingSdpDevice, false);
                                    }
                                    else
                                    {
                                        // A match in neither source clears any link left from an
                                        // earlier pass.
                                        UpdateUI(() => remoteDevice.ActualDeviceViewModel = null, false);
                                    }
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.TraceEvent(TraceEventType.Error, 0, string.Format("MatchDeviceVMsToRemoteDevices: Failed with {0}", e));
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
        }

        /// <summary>
        /// Targeted update for the devices named in a change event. Each DanteDeviceInformation is
        /// resolved to a registry view model by Index when it has one, else by classification
        /// equality, and unresolved entries are dropped. Each resolved, valid view model is then
        /// assigned to the first remote device with an equal classification; unlike the full match,
        /// nothing is ever cleared here.
        /// </summary>
        private void MatchRemoteDevicesToUpdatedDeviceVms(List<DanteDeviceInformation> danteDeviceInformations)
        {
            Task.Run(
                () =>
                    {
                        try
                        {
                            ThreadManager.AddAndSetDebugName(GetType() + ".MatchRemoteDevicesToUpdatedDeviceVms");

                            // For example, an entry with Index 5 matches only the view model whose
                            // Index is 5, even if another has the same classification, while an
                            // entry with no Index takes the first classification match.
                            var updatedDevicesViewModels = danteDeviceInformations.Select(currentDevice => DanteEnvironment.DanteDevicesRegistry.All.FirstOrDefault(vm => currentDevice.Index.HasValue ? vm.Index == currentDevice.Index : vm.IsClassificationEqual(currentDevice))).Where(vm => vm != null).ToList();

                            var devicesToCheck = IoNetRemoteDevices.GetDevicesCopy();

                            foreach (var viewModel in updatedDevicesViewModels)
                            {
                                // Local copy captured by the lambdas below.
                                var currentViewModel = viewModel;

                                var remoteDevice = devicesToCheck.FirstOrDefault(current => currentViewModel.IsClassificationEqual(current));

                                // Invalid view models and view models with no matching remote
                                // device are skipped, leaving that device's current link
                                // unchanged.
                                if (remoteDevice != null && currentViewModel.IsValid)
                                {
                                    UpdateUI(() => remoteDevice.ActualDeviceViewModel = currentViewModel, false);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.TraceEvent(TraceEventType.Error, 0, string.Format("MatchRemoteDevicesToUpdatedDeviceVms: Failed with {0}", e));
                        }
                        finally
                        {
                            ThreadManager.ClearDebugName();
                        }
                    });
        }

        #endregion

        #region Event Handling

        /// <summary>
        /// Events carrying DanteDeviceListValueEventArgs name the affected devices, so only those
        /// are rematched, and any other argument type triggers a full rematch;
        /// IoNetRemoteDevices_DevicesCollectionChanged follows the same rule.
        /// </summary>
        void DeviceRegistry_ValidDevicesCollectionChanged(object sender, EventArgs e)
        {
            var danteDeviceListEvent = e as DanteDeviceListValueEventArgs;
            if (danteDeviceListEvent != null)
            {
                MatchRemoteDevicesToUpdatedDeviceVms(danteDeviceListEvent.DanteDeviceInformationValue);
                return;
            }

            MatchDeviceVMsToRemoteDevices();
        }

        void IoNetRemoteDevices_DevicesCollectionChanged(object sender, EventArgs e)
        {
            var danteDeviceListEvent = e as DanteDeviceListValueEventArgs;
            if (danteDeviceListEvent != null)
            {
                MatchRemoteDevicesToUpdatedDeviceVms(danteDeviceListEvent.DanteDeviceInformationValue);
                return;
            }

            MatchDeviceVMsToRemoteDevices();
        }

        /// <summary>
        /// The event arguments are ignored, so every SDP change causes a full rematch.
        /// </summary>
        void SdpDeviceMonitor_SdpDevicesChanged(object sender, EventArgs e)
        {
            MatchDeviceVMsToRemoteDevices();
        }

        /// <summary>
        /// PropertyChanged for SortingType goes through UpdateUI, while SortingTypeChanged is
        /// raised directly on the thread that reported the setting change.
        /// </summary>
        void SortingTypeSetting_ValueChanged(object sender, EventArgs e)
        {
            // Tell bindings that the value has changed
            UpdateUI(() => OnPropertyChanged("SortingType"), useRenderPriority:false);

            OnSortingTypeChanged();
        }

        #endregion

        #region Dante Device List Sorting Setting

        public DeviceListSortingType SortingType
        {
            get
            {
                var danteDevicesSortingSettting = SystemSettingsViewer.TheSettingsViewer.DanteDeviceListSorting;

                // Read from the settings viewer on each get; if the setting is absent, the enum
                // default is returned.
                return danteDevicesSortingSettting != null ? danteDevicesSortingSettting.GetValue() : default(DeviceListSortingType);
            }
        }

        /// <summary>
        /// Raised after each change of the sorting setting, following the PropertyChanged request
        /// for SortingType.
        /// </summary>
        public event EventHandler SortingTypeChanged;

        private void OnSortingTypeChanged()
        {
            SortingTypeChanged?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
