/*
 * Drives an FFT overlay built from three children: an input selector, a meter graph and a settings
 * panel. LoadInScope builds the children's controls, then creates three event controls once, on
 * its first call. Those controls push the overlay id, the slot frequencies and the enable state
 * into this model through their DisplayChanged handlers. The overlay is visible only while it is
 * enabled and the selector reports a valid input. That rule is re-evaluated whenever the enable
 * state or the input validity changes, and the result is copied to Settings.Visibility. Changes to
 * the graph's source list update the left/right existence flags and IsMono.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using PRIRORA.AssignerLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.UtilsLib;

namespace PRIRORA.UI.FFTOverlay
{
    /// <summary>
    /// Represents the view model for the FFT overlay.
    /// </summary>
    public class FftOverlayViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        ///  Number of FFT values per source.
        /// </summary>
        public const int NumFppoValues = 320;

        /// <summary>
        /// Written only by OnSourceInfoListChanged. Its setter raises no PropertyChanged.
        /// </summary>
        private bool isMono;
        private readonly FftOverlaySelectLedSwitchAssignerViewModel select;
        private readonly FftOverlaySettingsViewModel settings;
        private readonly MeterGraphViewModel graph;
        /// <summary>
        /// These three stay null until the first LoadInScope and are never replaced afterwards.
        /// </summary>
        private EventAssignerControl slotFreqsControl;
        private EventAssignerControl idControl;
        private EventAssignerControl enableControl;
        /// <summary>
        /// Set from the enable control. Changing it alone does not recompute Visibility; only the
        /// two handlers do that.
        /// </summary>
        private bool enabled;
        private int fftOvId;
        private System.Windows.Visibility visibility;
        /// <summary>
        /// Null until the slot-frequency control first reports a list.
        /// </summary>
        private List<double> slotFreqs;
        private bool centreLeftSourceExists;
        private bool rightSourceExists;

        /// <summary>
        ///  Creates the FFT overlay view model and its children.
        /// </summary>
        public FftOverlayViewModel()
        {
            this.AddChildren(new ViewModel[]
            {
                this.select = new FftOverlaySelectLedSwitchAssignerViewModel(),
                this.graph = new MeterGraphViewModel(),
                this.settings = new FftOverlaySettingsViewModel(),
            });

            // These subscriptions keep source flags and visibility in step with the graph and
            // selector. Without them, IsMono and Visibility would keep their defaults.
            this.Graph.SourceInfoListChanged += OnSourceInfoListChanged;
            this.Select.InputValidityChanged += OnInputValidityChanged;
        }

        /// <summary>
        ///  Gets a value indicating whether the overlay has a single centred source.
        /// </summary>
        public bool IsMono
        {
            get
            {
                return isMono;
            }

            private set
            {
                isMono = value;
            }
        }

        /// <summary>
        ///  Gets the input selector view model.
        /// </summary>
        public FftOverlaySelectLedSwitchAssignerViewModel Select
        {
            get
            {
                return this.select;
            }
        }

        /// <summary>
        ///  Gets the overlay settings view model.
        /// </summary>
        public FftOverlaySettingsViewModel Settings
        {
            get
            {
                return this.settings;
            }
        }

        /// <summary>
        ///  Gets the meter graph view model.
        /// </summary>
        public MeterGraphViewModel Graph
        {
            get
            {
                return this.graph;
            }
        }

        /// <summary>
        ///  Gets or sets a value indicating whether the overlay is enabled.
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.enabled;
            }

            // A plain assignment with no notification and no visibility update.
            set
            {
                this.enabled = value;
            }
        }

        /// <summary>
        ///  Gets or sets the id of the FFT overlay.
        /// </summary>
        public int FftOvId
        {
            get
            {
                return fftOvId;
            }

            set
            {
                if (fftOvId != value)
                {
                    fftOvId = value;
                    OnPropertyChanged(nameof(FftOvId));
                }
            }
        }

        /// <summary>
        ///  Gets or sets the visibility of the overlay.
        /// </summary>
        public System.Windows.Visibility Visibility
        {
            get
            {
                return visibility;
            }

            set
            {
                if (visibility != value)
                {
                    visibility = value;
                    OnPropertyChanged(nameof(Visibility));
                }
            }
        }

        /// <summary>
        ///  Gets the frequencies of the FFT slots.
        /// </summary>
        public List<double> SlotFreqs
        {
            get
            {
                return slotFreqs;
            }

            private set
            {
                // This is a reference comparison. The handler always builds a new list, so every
                // report raises PropertyChanged, even one with identical values.
                if (slotFreqs != value)
                {
                    slotFreqs = value;
                    OnPropertyChanged(nameof(SlotFreqs));
                }
            }
        }

        /// <summary>
        ///  Handles the case where the slot frequencies control display value is changed.
        /// </summary>
        protected virtual void OnSlotFreqsControlDisplayChanged(object sender, ValueEventArgs args)
        {
            // Any other event-args type is ignored and leaves SlotFreqs unchanged.
            DoubleListValueEventArgs e = args as DoubleListValueEventArgs;

            if (e != null)
            {
                // Copying gives bindings a new list reference, which makes the setter's change
                // check pass.
                SlotFreqs = new List<double>(e.DoubleListValue);
            }
        }

        /// <summary>
        ///  Gets a value indicating whether a centre or left source exists.
        /// </summary>
        public bool CentreLeftSourceExists
        {
            get
            {
                return centreLeftSourceExists;
            }

            private set
            {
                if (centreLeftSourceExists != value)
                {
                    centreLeftSourceExists = value;
                    OnPropertyChanged(nameof(CentreLeftSourceExists));
                }
            }
        }

        /// <summary>
        ///  Gets a value indicating whether a right source exists.
        /// </summary>
        public bool RightSourceExists
        {
            get
            {
                return rightSourceExists;
            }

            private set
            {
                if (rightSourceExists != value)
                {
                    rightSourceExists = value;
                    OnPropertyChanged(nameof(RightSourceExists));
                }
            }
        }

        private static MeterEntry? FindCentreLeftMeter(
            List<MeterGraphPrepareEventArgs.SourceInfo> sourceInfos)
        {
            // A source with XPos at or below zero counts as centre/left, and the first one found
            // supplies its FirstMeter. The cast to nullable makes FirstOrDefault return null when
            // nothing matches, rather than a default entry.
            return sourceInfos.Where(info => info.FormattingInfo.XPos <= 0)
                .Select(info => info.FirstMeter).Cast<MeterEntry?>().FirstOrDefault();
        }

        private static MeterEntry? FindRightMeter(
            List<MeterGraphPrepareEventArgs.SourceInfo> sourceInfos)
        {
            // Only a strictly positive XPos counts as right, so a source at 0 is never treated as
            // right.
            return sourceInfos.Where(info => info.FormattingInfo.XPos > 0)
                .Select(info => info.FirstMeter).Cast<MeterEntry?>().FirstOrDefault();
        }

        private void OnIdControlDisplayChanged(
            object sender,
            ValueEventArgs args)
        {
            // Only int payloads update the id; other args are ignored.
            IntValueEventArgs e = args as IntValueEventArgs;

            if (e != null)
            {
                FftOvId = e.IntValue;
            }
        }

        private void OnEnableControlDisplayChanged(object sender, ValueEventArgs args)
        {
            LedValueEventArgs e = args as LedValueEventArgs;

            if (e != null)
            {
                // Only LedStatus.On enables the overlay; every other status disables it.
                Enabled = e.LedStatus == LedStatus.On;

                // Both conditions are required. For example, an enabled overlay with an invalid
                // input is still collapsed.
                if (Enabled && Select.IsInputValid == InputValidity.Valid)
                {
                    Visibility = Visibility.Visible;
                }
                else
                {
                    Visibility = Visibility.Collapsed;
                }

                // The settings panel follows the overlay's visibility, so it is hidden together
                // with the graph.
                Settings.Visibility = Visibility;
            }
        }

        private void OnInputValidityChanged(object sender, System.EventArgs args)
        {
            // This is the same rule as in OnEnableControlDisplayChanged, so a validity change
            // alone can show or hide the overlay.
            if (Enabled && Select.IsInputValid == InputValidity.Valid)
            {
                Visibility = Visibility.Visible;
            }
            else
            {
                Visibility = Visibility.Collapsed;
            }

            Settings.Visibility = Visibility;
        }

        private void OnSourceInfoListChanged()
        {
            // A null list leaves all flags unchanged.
            List<MeterGraphPrepareEventArgs.SourceInfo> e = Graph.SourceInfoList;

            if (e == null)
            {
                return;
            }

            // Each source is expected to carry NumFppoValues values.
            PriroraAssert.Assert(PriroraAssert.ForAll(e, info => info.NumMeters == NumFppoValues),
                "The DSP is providing an unexpected number of FFT values");

            // For example, sources at XPos -1 and 1 set both flags true. A single source at 0 sets
            // only CentreLeftSourceExists.
            CentreLeftSourceExists = FindCentreLeftMeter(e).HasValue;
            RightSourceExists = FindRightMeter(e).HasValue;

            // Mono requires exactly one source at XPos 0. A lone source at -1 sets
            // CentreLeftSourceExists but not IsMono.
            IsMono = e.Count == 1 && e[0].FormattingInfo.XPos.Equals(0);
        }

        /// <summary>
        ///  Builds the overlay controls within the given scope.
        /// </summary>
        public void LoadInScope(AssignerScope assignerScope)
        {
            // The settings and selector register their own named controls before the graph is
            // registered as "FFTOverlayMeterGraph".
            this.Settings.LoadInScope(assignerScope);
            this.Select.LoadInScope(assignerScope);

            assignerScope.BuildAssignerControls(new Dictionary<IBuildsAssignerControl, string>
            {
                { Graph, "FFTOverlayMeterGraph" },
            });

            // Because of these null checks, the event controls keep the prefix, regularity,
            // regular and index of the first scope they were built in. Later LoadInScope calls do
            // not rebind them.
            if (slotFreqsControl == null)
            {
                // The name is the scope prefix plus a fixed suffix. For example, a prefix of "P"
                // gives "PFFTOverlaySlotFreqs".
                slotFreqsControl = new EventAssignerControl(
                    assignerScope.NamePrefix + "FFTOverlaySlotFreqs",
                    assignerScope.Regularity,
                    assignerScope.Regular,
                    assignerScope.Index);

                slotFreqsControl.DisplayChanged += OnSlotFreqsControlDisplayChanged;
            }

            if (idControl == null)
            {
                idControl = new EventAssignerControl(
                    assignerScope.NamePrefix + "FFTOverlayId",
                    assignerScope.Regularity,
                    assignerScope.Regular,
                    assignerScope.Index);

                idControl.DisplayChanged += OnIdControlDisplayChanged;
            }

            if (enableControl == null)
            {
                enableControl = new EventAssignerControl(
                    assignerScope.NamePrefix + "FFTOverlayEnableCtrl",
                    assignerScope.Regularity,
                    assignerScope.Regular,
                    assignerScope.Index);

                enableControl.DisplayChanged += OnEnableControlDisplayChanged;
            }
        }
    }
}
