/*
 * Builds the engine setup view for Dante bridge boxes from the main DSP core's blacklight ports
 * and keeps it in step with the redundancy and local I/O switches. The constructor creates the two
 * DSP cores and the three assigner controls, then subscribes to the switch changes and to
 * device-type changes on each primary port. Any of those port changes, or a redundancy change,
 * clears and rebuilds the bridge list through SetupDante. Each Dante port is grouped into a bridge
 * by AssignBlacklightCardPorts.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using PRIRORA.NetworkTypes.IODevice;
using PRIRORA.NetworkTypes.Redundancy;
using PRIRORA.Severity;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.Options.SurfaceToEngineConfig
{
    public class TEngineDanteHcViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        private ObservableCollection<DanteHcBridgeViewModel> danteBridgeDevices;
        private static readonly SeverityTraceSource TraceSource = new SeverityTraceSource("TEngineDanteHcViewModel");
        private readonly DspCoreViewModel mainDspCoreViewModel;
        private readonly DspCoreViewModel backupDspCoreViewModel;
        private readonly BoolAssignerControlViewModel isRedundancyEnabled;
        private readonly BoolAssignerControlViewModel isLocalIoFitted;
        private readonly LedSwitchAssignerControlViewModel switchTEngine;

        public TEngineDanteHcViewModel()
        {
            AddChildren(
                mainDspCoreViewModel = new DspCoreViewModel(RedundancyRank.Main),
                backupDspCoreViewModel = new DspCoreViewModel(RedundancyRank.Backup),
                isRedundancyEnabled = new BoolAssignerControlViewModel(),
                isLocalIoFitted = new BoolAssignerControlViewModel(),
                switchTEngine = new LedSwitchAssignerControlViewModel());

            // set empty as default
            DanteBridgeDevices = new ObservableCollection<DanteHcBridgeViewModel>();

            IsRedundancyEnabled.BoolValueChanged += OnRedundancyConfigChanged;
            IsLocalIoFitted.BoolValueChanged += OnIsLocalIoFittedChanged;

            // Only primary ports are watched, matching the ports SetupDante later filters on.
            foreach (BroadcastBlacklightPortViewModel port in BroadcastBlacklightPortViewModel.MainDspCoreBlacklightPorts.Where(port => port.IsPrimaryPort))
            {
                port.ConfiguredDeviceTypeChanged += SetupDante;
            }

            // Pushes the current redundancy flag to both DSP cores before any change event has
            // fired.
            ApplyMasterCardConfig();
        }

        private void SetupDante(object sender, EventArgs e)
        {
            // The list is cleared and refilled in place rather than replaced, so views bound to
            // the same collection see the changes.
            DanteBridgeDevices.Clear();

            // Get non redundant ports
            foreach (BroadcastBlacklightPortViewModel port in BroadcastBlacklightPortViewModel.MainDspCoreBlacklightPorts.Where(port => port.IsPrimaryPort && (port.ConfiguredDeviceType.Value == BlacklightDeviceType.DanteInternal || port.ConfiguredDeviceType.Value == BlacklightDeviceType.DanteSrcInternal)))
            {
                // Ports are handled in the order of MainDspCoreBlacklightPorts, so an even port
                // finds its bridge only if its odd partner came earlier in the same pass.
                AssignBlacklightCardPorts(port.Number);
            }
        }

        /// <summary>
        /// Assigns a pair of blacklight ports redundant or non-redundant ones.
        /// </summary>
        /// <param name="portIndex">Port number.</param>
        private void AssignBlacklightCardPorts(int portIndex)
        {
            // Consecutive odd/even ports share a bridge position, e.g. port 3 gives (3-1)/2 = 1
            // and port 4 gives (4-1)/2 = 1.
            int position = (portIndex - 1) / 2;

            // An odd port starts a new bridge, while an even port joins the existing bridge at the
            // same position; an even port with no partner yields null.
            DanteHcBridgeViewModel danteBridgeDevice = (portIndex % 2 == 0) ? DanteBridgeDevices.FirstOrDefault(device => device.Position == position) : AddDante(portIndex, position);

            if (danteBridgeDevice == null)
            {
                TraceSource.TraceEvent(TraceEventType.Error, 0, "Incorrect device configuration. Host Dante Bridge Box should have 2 ports configured. Port {0} is missing partner port.", portIndex);
                return;
            }

            BroadcastBlacklightPortViewModel[] blacklightPorts = BroadcastBlacklightPortViewModel.GetRedundantPortPairPerBlacklightCardNumber(RedundancyRank.Main, portIndex);

            PriroraAssert.Assert(blacklightPorts.Length == 2, "blacklightPorts.Length does not equal 2");
            // With redundancy on, the card takes both ports of the pair; otherwise it keeps only
            // the primary ones. The card number comes from the first port of the pair.
            danteBridgeDevice.AddCard(new CardViewModel(IsRedundancyEnabled.BoolValue, IsRedundancyEnabled.BoolValue ? blacklightPorts : blacklightPorts.Where(po => po.IsPrimaryPort), blacklightPorts[0].Number));
        }

        private DanteHcBridgeViewModel AddDante(int portIndex, int position)
        {
            TraceSource.TraceEvent(TraceEventType.Information, 0, "Host Dante Bridge Box {0} - configuring port {1}.", DanteBridgeDevices.Count + 1, portIndex);
            // Bridges are numbered from 1 in creation order, so numbers restart after each
            // rebuild.
            var result = new DanteHcBridgeViewModel(DanteBridgeDevices.Count + 1, position);
            DanteBridgeDevices.Add(result);
            return result;
        }

        public DspCoreViewModel MainDspCoreViewModel => mainDspCoreViewModel;

        public DspCoreViewModel BackupDspCoreViewModel => backupDspCoreViewModel;

        public BoolAssignerControlViewModel IsRedundancyEnabled => isRedundancyEnabled;

        public BoolAssignerControlViewModel IsLocalIoFitted => isLocalIoFitted;

        public LedSwitchAssignerControlViewModel SwitchTEngine => switchTEngine;

        public ObservableCollection<DanteHcBridgeViewModel> DanteBridgeDevices
        {
            get
            {
                return this.danteBridgeDevices;
            }

            // Only the constructor assigns the collection; later changes go through Clear and Add.
            private set
            {
                this.danteBridgeDevices = value;
                OnPropertyChanged(nameof(DanteBridgeDevices));
            }
        }


        public void LoadInScope(AssignerScope assignerScope)
        {
            // Child controls are loaded before this view's own controls are bound to their keys.
            LoadAllScopedChildren(assignerScope);
            // Binds the redundancy, local I/O and engine switch controls to their assigner keys.
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>
            {
                { IsRedundancyEnabled, "IsGlobalRedundancyEnabled" },
                { IsLocalIoFitted, "IsLocalIoFitted" },
                { SwitchTEngine, "SwitchTEngine" }
            });
        }
        private void OnRedundancyConfigChanged(object sender, EventArgs e)
        {
            // DSP cores are updated first, and the Dante cards are then rebuilt, since each card's
            // port set depends on the redundancy flag.
            ApplyMasterCardConfig();
            SetupDante(sender, e);
        }

        private void OnIsLocalIoFittedChanged(object sender, EventArgs e)
        {
            // Copies the flag to both the main and the backup DSP core.
            foreach (DspCoreViewModel dsp in Children.OfType<DspCoreViewModel>())
            {
                dsp.IsLocalIoFitted = IsLocalIoFitted.BoolValue;
            }
        }

        private void ApplyMasterCardConfig()
        {
            foreach (DspCoreViewModel dsp in Children.OfType<DspCoreViewModel>())
            {
                dsp.Update(IsRedundancyEnabled.BoolValue);
            }
        }
    }
}
