/*
 * Runs the meter-bridge setup page: one screen view model per bay of a configuration read through
 * an assigner control, a global settings section and an import/export child. The main control's
 * DisplayChanged stores the configuration, rebuilds the bays and raises the static ScreensDetected
 * event; the backup control's DisplayChanged rebuilds the bays only when a stored configuration
 * has the same number of bays. ApplySettings and the export callback both turn the current bay
 * view models back into a configuration through MeterBridgeConfigurationBuilder. LoadInScope
 * builds the two controls and MakeInitialAssignments binds them to their network functions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using PRIRORA.NetworkTypes;
using PRIRORA.NetworkTypes.MeterBridgeConfig;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using SetupMenu.ViewModels.Broadcast;

namespace PRIRORA.SetupMenu.ViewModels.Broadcast.MeterBridgeConfiguration
{
    using ViewModel = PRIRORA.UIFramework.ViewModel;
    public class MeterBridgeConfigurationViewModel : ContainerViewModel, ILoadsInAssignerScope, IMakesInitialAssignments
    {
        private const int SpanOptionsMaxWidth = 4;
        private const int SpanOptionsMaxHeight = 4;

        private int selectedSectionIndex;
        private NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration meterBridgeConfiguration;

        /// <summary>
        /// Pairs every column span 1..4 with every row span 1..4, columns in the outer loop, so the
        /// list starts (1,1), (1,2), (1,3), (1,4), (2,1); with the two extra entries it holds 18
        /// items.
        /// </summary>
        private static List<SpanDisplayItem> CreateRowColumnSpanDisplayOptions()
        {
            var spanList = new List<SpanDisplayItem>();
            for (var c = 0; c < SpanOptionsMaxWidth; c++)
            {
                for (var r = 0; r < SpanOptionsMaxHeight; r++)
                {
                    spanList.Add(new SpanDisplayItem(c + 1, r + 1));
                }
            }

            // some special cases
            spanList.Add(new SpanDisplayItem(6, 3));
            spanList.Add(new SpanDisplayItem(8, 4));

            return spanList;
        }

        /// <summary>
        /// Built once by the static initializer and shared by every instance.
        /// </summary>
        public static List<SpanDisplayItem> RowColumnSpanDisplayOptions { get; } = CreateRowColumnSpanDisplayOptions();

        public MeterBridgeConfigurationViewModel()
        {
            AddChildren(new ViewModel[]
            {
                MbConfigAssignerControlViewModel = new MeterBridgeConfigAssignerControlViewModel(),
                ImportExport = new MeterBridgeImportExportViewModel(GetMeterBridgeConfig),
                GlobalSettings = new MeterBridgeGlobalSettingsViewModel(),
                BackupAssignerControlViewModel = new MeterBridgeConfigAssignerControlViewModel(),
            });

            BayViewModels = new ObservableCollection<MeterBridgeConfigBayViewModel>();

            CreateRowColumnSpanDisplayOptions();

            MbConfigAssignerControlViewModel.DisplayChanged += PopulateBayViewModels;
            BackupAssignerControlViewModel.DisplayChanged += OnModelChangedFromFunction;
        }

        public MeterBridgeImportExportViewModel ImportExport { get; }

        public MeterBridgeConfigAssignerControlViewModel MbConfigAssignerControlViewModel { get; }

        private MeterBridgeConfigAssignerControlViewModel BackupAssignerControlViewModel { get; }

        public ObservableCollection<MeterBridgeConfigBayViewModel> BayViewModels { get; }

        public MeterBridgeGlobalSettingsViewModel GlobalSettings { get; }

        /// <summary>
        /// Returns a new collection on every read: the bays in order, then GlobalSettings, so the
        /// settings section sits at the index equal to the bay count.
        /// </summary>
        public ObservableCollection<IProvidesMeterBridgeSection> MeterBridgeSections => GetMeterBridgeSections();

        public int SelectedSectionIndex
        {
            get => selectedSectionIndex;
            set
            {
                selectedSectionIndex = value;
                OnPropertyChanged(nameof(SelectedSectionIndex));
            }
        }

        /// <summary>
        /// Static, so subscribers hear it from any instance; it is raised after the main control's
        /// bays have been rebuilt, with that control's sender and arguments.
        /// </summary>
        public static event EventHandler ScreensDetected;

        private void OnModelChangedFromFunction(object sender, MbConfigValueEventArgs e)
        {
            if (e.MeterConfig?.Bays == null)
            {
                return;
            }

            // meterBridgeConfiguration is set only after the live function has delivered a
            // configuration with screens; until then imported layouts are ignored.
            if (meterBridgeConfiguration == null || e.MeterConfig.Bays.Length != meterBridgeConfiguration.Bays.Length)
            {
                return;
            }

            // The stored meterBridgeConfiguration is left unchanged, so RefreshData later rebuilds
            // from the last configuration of the main control, not from this imported one.
            PopulateFromMeterConfig(e.MeterConfig);
        }

        private void PopulateBayViewModels(object sender, MbConfigValueEventArgs e)
        {
            if (e.MeterConfig?.Bays == null)
            {
                return;
            }

            // Stored first so OnModelChangedFromFunction can compare bay counts and RefreshData
            // can rebuild from it.
            meterBridgeConfiguration = e.MeterConfig;
            PopulateFromMeterConfig(e.MeterConfig);

            RaiseScreensDetected(sender, e);
        }

        private static void RaiseScreensDetected(object sender, EventArgs e)
        {
            ScreensDetected?.Invoke(sender, e);
        }

        private ObservableCollection<IProvidesMeterBridgeSection> GetMeterBridgeSections()
        {
            var sections = new ObservableCollection<IProvidesMeterBridgeSection>(BayViewModels)
            {
                GlobalSettings,
            };

            return sections;
        }

        /// <summary>
        /// Builds the configuration from the current bay view models and requests it as the main
        /// control's new value.
        /// </summary>
        public void ApplySettings()
        {
            MbConfigAssignerControlViewModel.RequestSetValue(
                MeterBridgeConfigurationBuilder.CreateMeterBridgeConfiguration(BayViewModels));
        }

        public void RefreshData()
        {
            if (meterBridgeConfiguration != null)
            {
                PopulateFromMeterConfig(meterBridgeConfiguration);
            }
        }

        /// <summary>
        /// Replaces every bay view model, so edits and hidden-slot records in the old ones are
        /// dropped; bay index 0 becomes "Screen 1". An empty Bays array leaves only the global
        /// settings section.
        /// </summary>
        private void PopulateFromMeterConfig(NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration meterConfig)
        {
            var numBays = meterConfig.Bays.Length;

            BayViewModels.Clear();

            for (var bayIndex = 0; bayIndex < numBays; bayIndex++)
            {
                BayViewModels.Add(new MeterBridgeConfigBayViewModel(
                    bayIndex + 1,
                    meterConfig.Bays[bayIndex].Slots,
                    meterConfig.Bays[bayIndex].FocusMeterRegularity,
                    meterConfig.Bays[bayIndex].FocusMeterRegular));
            }

            RefreshSectionIndex();
        }

        /// <summary>
        /// The MeterBridgeSections notification makes a bound view read a newly built collection;
        /// writing the saved index back afterwards raises SelectedSectionIndex again, restoring the
        /// selection if rebinding changed it.
        /// </summary>
        private void RefreshSectionIndex()
        {
            var index = SelectedSectionIndex;
            OnPropertyChanged(nameof(MeterBridgeSections));
            SelectedSectionIndex = index;
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            base.LoadAllScopedChildren(assignerScope);
            var builders = new Dictionary<IBuildsAssignerControl, string>
            {
                { MbConfigAssignerControlViewModel, "MeterBridgeConfigurationControl" },
                { BackupAssignerControlViewModel, "MeterBridgeConfigurationImportControl" },
            };

            assignerScope.BuildAssignerControls(builders);
        }

        public void MakeInitialAssignments()
        {
            MbConfigAssignerControlViewModel.AssignControlToFunction(new NetworkFunctionId(
                name: "MeterBridgeConfigurationFunction",
                regularity: AssignerRegularity.SingleInstance,
                regular: 0,
                index: 0,
                AssignerFunctionLocation.NetworkDatabase));

            BackupAssignerControlViewModel.AssignControlToFunction(new NetworkFunctionId(
                name: "MeterBridgeConfigurationImportFunction",
                regularity: AssignerRegularity.SingleInstance,
                regular: 0,
                index: 0,
                AssignerFunctionLocation.NetworkDatabase));
        }

        /// <summary>
        /// ImportExport is attached after the base and detached before it, in mirrored order.
        /// </summary>
        public override void FirstViewAttached()
        {
            base.FirstViewAttached();
            ImportExport.FirstViewAttached();
        }

        public override void LastViewDetached()
        {
            ImportExport.LastViewDetached();
            base.LastViewDetached();
        }

        /// <summary>
        /// Given to the import/export child as a delegate, so each call builds a fresh
        /// configuration from the bays present at that moment.
        /// </summary>
        private NetworkTypes.MeterBridgeConfig.MeterBridgeConfiguration GetMeterBridgeConfig()
        {
            return MeterBridgeConfigurationBuilder.CreateMeterBridgeConfiguration(BayViewModels);
        }
    }
}
