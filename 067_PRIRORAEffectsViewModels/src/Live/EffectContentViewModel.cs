/*
 * Builds the effect-panel view model for one prefixed scope and binds its controls to assigner
 * names. The constructor creates every child view model and registers it as a child. It also fills
 * a solo collection with one entry per index in a fixed range. LoadInScope must then be called
 * with an AssignerScope: it extends that scope with the same prefix, builds the named controls,
 * and loads the slot, the effects and the solo entries there. The prefix is shared state, used
 * both for the label names and for every scope extension.
 */
namespace PRIRORA.Effects.ViewModels.Live
{
    using PRIRORA.UIFramework.Assigner;

    using PRIRORA.Effects.ViewModels.Common;
    using PRIRORA.Effects.ViewModels.Broadcast;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using PRIRORA.NetworkTypes;
    using PRIRORA.ViewModel;
    using PRIRORA.UIFramework;

    public class EffectContentViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// The prefix passed here is stored once and applied both to the extended labels and,
        /// later, to every scope in LoadInScope, so one class can serve several effect panels under
        /// different names.
        /// </summary>
        public EffectContentViewModel(string prefix, EffectsPresetsViewModel EffectsPresets)
        {
            // This must run before AddChildren, because the ExtendedLabelGroupViewModel
            // constructor argument reads this.prefix; if the order were swapped it would read null
            // and the labels would be named just "FXLabel.".
            this.prefix = prefix;

            // Each argument is an assignment expression, so the field or property is set and that
            // same instance is registered as a child in one step.
            this.AddChildren(

            this.selectedFxSlot = new FxSlotViewModel(1),
            this.effects = new EffectsContainer(EffectsPresets),
            this.extendedLabels = new ExtendedLabelGroupViewModel(16, this.prefix + "FXLabel."),
            this.fxMultiParamsVisible = new LedAssignerControlViewModel(),
            this.fxParamDisplay = new ValueDisplayStringViewModel(),
            this.fxMultiParams = new ValueDisplayStringViewModel(),
            this.slotAssignmentViewModel = new AssignmentViewModel(),

            this.InputMeterViewModel =
                new MeterViewModel { MaxDisplayBars = 1 },

            this.OutputMeterViewModel =
                new MeterViewModel { MaxDisplayBars = 1 },

            this.fxReset =
                new LedSwitchAssignerControlViewModel()

            );

            this.racksMiscSoloCollection = new ObservableCollection<RacksMiscSoloViewModel>();

            // The bound is inclusive and indices start at 1, so if Max returned 4 the collection
            // would hold solo view models 1, 2, 3 and 4.
            for (int i = 1; i <= AssignerRegularityHelper.Max(AssignerRegularity.Regularity26); ++i)
            {
                this.RacksMiscSoloCollection.Add(new RacksMiscSoloViewModel(i));
            }

            // The collection is registered only after it is fully populated, so all entries are
            // added as children together.
            this.AddChildren(this.RacksMiscSoloCollection);
        }

        public FxSlotViewModel SelectedFxSlot
        {
            get { return this.selectedFxSlot; }
        }

        public ExtendedLabelGroupViewModel ExtendedLabels
        {
            get { return this.extendedLabels; }
        }

        public ObservableCollection<RacksMiscSoloViewModel> RacksMiscSoloCollection
        {
            get { return this.racksMiscSoloCollection; }
        }

        public EffectsContainer Effects
        {
            get { return this.effects; }
        }

        public LedAssignerControlViewModel FXMultiParamsVisible
        {
            get { return this.fxMultiParamsVisible; }
        }

        public ValueDisplayStringViewModel FxParamDisplay
        {
            get { return this.fxParamDisplay; }
        }

        public ValueDisplayStringViewModel FxMultiParams
        {
            get { return this.fxMultiParams; }
        }

        public AssignmentViewModel SlotAssignmentViewModel
        {
            get { return this.slotAssignmentViewModel; }
        }

        /// <summary>
        /// The setter is private because the constructor assigns this property inside the
        /// AddChildren argument list.
        /// </summary>
        public MeterViewModel InputMeterViewModel
        {
            get { return this.inputMeterViewModel; }
            private set { this.inputMeterViewModel = value; }
        }

        public MeterViewModel OutputMeterViewModel
        {
            get { return this.outputMeterViewModel; }
            private set { this.outputMeterViewModel = value; }
        }



        public LedSwitchAssignerControlViewModel FXReset
        {
            get { return this.fxReset; }
        }

        /// <summary>
        /// Three separate Extend(prefix) calls put controls, slot/effects and solo entries under
        /// the same prefixed scope; extendedLabels is not loaded here because its names were fixed
        /// with the prefix at construction.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // These names are relative to the prefix; for example "FXReset" is resolved under the
            // scope extended by this.prefix.
            assignerScope.Extend(this.prefix).
                BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>()
                {
                    { this.FXMultiParamsVisible, "FXMultiParamsVisible" },
                    { this.FxParamDisplay, "FXParamDisplay" },
                    { this.FxMultiParams, "FXMultiParams" },
                    { this.SlotAssignmentViewModel, "FXSlotAssignment" },
                    { this.InputMeterViewModel, "FXInputMeter" },
                    { this.OutputMeterViewModel, "FXOutputMeter" },
                    { this.FXReset, "FXReset" }
                });

            assignerScope.Extend(this.prefix).
                Load(this.SelectedFxSlot, this.Effects);

            assignerScope.Extend(this.prefix).
                Load(this.RacksMiscSoloCollection);
        }

        private readonly FxSlotViewModel selectedFxSlot;
        private readonly ExtendedLabelGroupViewModel extendedLabels;
        private readonly ObservableCollection<RacksMiscSoloViewModel> racksMiscSoloCollection;
        private readonly EffectsContainer effects;
        private readonly LedAssignerControlViewModel fxMultiParamsVisible;
        private readonly ValueDisplayStringViewModel fxParamDisplay;
        private readonly ValueDisplayStringViewModel fxMultiParams;
        private readonly AssignmentViewModel slotAssignmentViewModel;
        private MeterViewModel inputMeterViewModel;
        private MeterViewModel outputMeterViewModel;
        private readonly LedSwitchAssignerControlViewModel fxReset;
        /// <summary>
        /// Assigned only in the constructor and read when the labels are named and in every
        /// LoadInScope call.
        /// </summary>
        private string prefix;
    }
}
