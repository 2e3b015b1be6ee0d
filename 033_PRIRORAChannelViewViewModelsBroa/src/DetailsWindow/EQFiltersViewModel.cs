using PRIRORA.DisplayUtils;
using PRIRORA.NetworkTypes;
using PRIRORA.UI.FFTOverlay;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;
using PRIRORA.ViewModel.Presets;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.ViewModel.Channel;

namespace PRIRORA.ChannelView.ViewModels.Broadcast.DetailsWindow
{
    /// <summary>
    /// Provides the view-model for the groups of controls that appear 
    /// on the "EQ / Filter" tab.
    /// </summary>
    public class EQFiltersViewModel : SelectablePanelViewModel
    {
        #region Fields
        /// <summary>
        /// The whole panel is loaded at one fixed regularity; the root scope below uses this value
        /// and its minimum.
        /// </summary>
        private const AssignerRegularity Regularity = AssignerRegularity.Regular;
        private readonly PathPresetsViewModel presets;
        // The interface class for the select control
        private readonly LedSwitchAssignerControlViewModel selected;
        // The EQ composite display
        private readonly EQDisplayViewModel transferFunction;
        // The EQ switches
        private readonly EQViewModel eq;
        // The Filter (AFP) switches
        private readonly FiltersViewModel filters;
        // Assigned to the associated "Filter picker" group of controls
        private readonly BandFilterTypeViewModel selectedBandFilterType;
        // Custom labels for the selected band
        private readonly BandParameterValueLabelsViewModel selectedBandParameterValueLabels;
        // Processing load
        private readonly ProportionUsageLevelViewModel filtEqDspUsage;
        // FFT overlay
        private readonly FftOverlayViewModel fftOverlay;
        #endregion Fields

        #region Construction
        /// <summary>
        /// Initializes a new instance of the <see cref="EQFiltersViewModel"/> class.
        /// </summary>
        /// <param name="presets">The collection of available EQ/Filter presets.</param>
        public EQFiltersViewModel(PathPresetsViewModel presets)
        {
            this.presets = presets;

            // The select switch is exposed under the key "EQSelected", which is the name the
            // selectable-panel base class uses to identify this panel's selection control.
            SelectableViewControls =
                new Dictionary<string, LedSwitchAssignerControlViewModel>
                    {
                        { "EQSelected", selected = new LedSwitchAssignerControlViewModel() }
                    };

            AddChildren(
              new PRIRORA.UIFramework.ViewModel[]
                {
                    transferFunction = new EQDisplayViewModel(500, 6),
                    eq = new EQViewModel(),
                    filters = new FiltersViewModel(),
                    selectedBandParameterValueLabels = new BandParameterValueLabelsViewModel(),
                    selectedBandFilterType = new BandFilterTypeViewModel(),
                    filtEqDspUsage = new ProportionUsageLevelViewModel("EQ"),
                    fftOverlay = new FftOverlayViewModel()
                });

            // Presets are switched to the EQ/filter section only when the panel becomes selected;
            // deselecting does not change them.
            Selected.BoolLedStateChanged += (sender, e) =>
                {
                    if (Selected.BoolLedState)
                    {
                        this.presets.SetAvailableSection(PresetUISection.EQFiltersBayFull,
                                                         "EQ");
                    }
                };
        }
        #endregion Construction

        #region Properties
        /// <summary>
        /// Gets the selected EQ or Filter.
        /// </summary>
        /// <value>The selected.</value>
        public LedSwitchAssignerControlViewModel Selected
        {
            get
            {
                return selected;
            }
        }
        /// <summary>
        /// Gets the transfer function.
        /// </summary>
        /// <value>The transfer function.</value>
        public EQDisplayViewModel TransferFunction
        {
            get
            {
                return transferFunction;
            }
        }
        /// <summary>
        /// Gets the EQ.
        /// </summary>
        /// <value>The EQ.</value>
        public EQViewModel EQ
        {
            get
            {
                return eq;
            }
        }
        /// <summary>
        /// Gets the AFPs.
        /// </summary>
        /// <value>The filter.</value>
        public FiltersViewModel Filters
        {
            get
            {
                return filters;
            }
        }
        /// <summary>
        /// Gets the selected band.
        /// </summary>
        /// <value>The selected band.</value>
        public BandFilterTypeViewModel SelectedBandFilterType
        {
            get
            {
                return selectedBandFilterType;
            }
        }
        public BandParameterValueLabelsViewModel SelectedBandParameterValueLabels
        {
            get { return selectedBandParameterValueLabels; }
        }
        public ProportionUsageLevelViewModel FiltEqDspUsage
        {
            get { return filtEqDspUsage; }
        }
        public FftOverlayViewModel FftOverlay
        {
            get { return fftOverlay; }
        }
        #endregion Properties

        #region Overrides
        /// <summary>
        /// The base load runs first, and then the assigner scopes are built for the surface
        /// controls.
        /// </summary>
        public override void Load()
        {
            base.Load();

            // Disposing the root scope after both child scopes have been disposed keeps each
            // prefix confined to its own block.
            using (var scope = new AssignerScope
                {
                    Regularity = Regularity,
                    Regular = AssignerRegularityHelper.Min(Regularity)
                })
            {
                // Everything except the band filter picker is named under "BayFullEQ."; the picker
                // gets its own "FilterPicker." root.
                using (var bayScope = scope.Extend("BayFullEQ."))
                {
                    bayScope.Load(TransferFunction,
                                  EQ,
                                  Filters,
                                  SelectedBandParameterValueLabels,
                                  FiltEqDspUsage,
                                  FftOverlay);
                }

                using (var filterPickerScope = scope.Extend("FilterPicker."))
                {
                    filterPickerScope.Load(SelectedBandFilterType);
                }
            }
        }
        #endregion Overrides
    }
}
