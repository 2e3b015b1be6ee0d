/*
 * Builds a true peak meter page: release and target real-valued controls, a reset-peak-hold
 * switch, optional labels and value strings, and six paired signal and peak-hold meters. The
 * constructor wires these into MeterBar objects that share the release and target controls. It
 * also tracks how many signal meters report a connected valid output and raises a change when that
 * count changes. LoadInScope binds each control, and every meter, to a string key, and skips the
 * optional controls when they were not created.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using PRIRORA.NetworkTypes;
using PRIRORA.UIFramework.Assigner;

namespace PRIRORA.Effects.ViewModels.Tools
{
    /// <summary>
    /// Meter Viewer
    /// </summary>
    public class TruePeakMeterViewModel : ContainerViewModel, ILoadsInAssignerScope
    {
        /// <summary>
        /// Order matters here: ReleaseReal and TargetReal must exist before CreateMeterBars copies
        /// them into each bar, and both meter arrays must be filled before the bars index into
        /// them.
        /// </summary>
        public TruePeakMeterViewModel(bool makeLabelViewModels = false,
            bool makeValueDisplayStringViewModels = false, string bannerImageFileName = "")
        {
            BannerImageFileName = bannerImageFileName;

            AddChildren(
                ReleaseReal = new RealAssignerControlViewModel(),
                TargetReal = new RealAssignerControlViewModel(),
                ResetPeakHold = new LedSwitchAssignerControlViewModel()
                );

            // When a flag is false, the matching properties stay null, and LoadInScope checks for
            // that before binding them.
            if (makeLabelViewModels)
            {
                AddChildren(
                    ReleaseLabel = new LabelDisplayViewModel(),
                    TargetLabel = new LabelDisplayViewModel()
                    );
            }

            if (makeValueDisplayStringViewModels)
            {
                AddChildren(
                    ReleaseValueDisplayString = new ValueDisplayStringViewModel(),
                    TargetValueDisplayString = new ValueDisplayStringViewModel()
                    );
            }

            // Two separate sets of NumMeters meters are made, so index i in each array gives the
            // signal meter and peak-hold meter of the same bar.
            signalMeters = CreateMeters();
            AddChildren(signalMeters);
            peakHoldMeters = CreateMeters();
            AddChildren(peakHoldMeters);
            CreateMeterBars();
            // Only signal meters are watched; a peak-hold meter changing validity does not change
            // the active count.
            foreach (MeterViewModel meter in signalMeters)
                meter.OutputValidityChanged += OnMeterOutputValidityChanged;
            // Sets the starting count, since no validity event has fired yet for the new meters.
            UpdateNumActiveMeterBars();
        }


        /// <summary>
        /// Thirteen label values from -60 to 3, a subset of the seventeen line marker values below,
        /// which add the in-between steps -50, -38, -32 and -24.5.
        /// </summary>
        public static readonly double[] ScaleTextLabelValues = new double[] { -60.0, -40.0, -36, -28, -21, -18, -15, -12, -9, -6, -3, 0.0, 3 };
        public static readonly double[] ScaleLineMarkerValues = new double[] { -60.0, -50.0, -40, -38, -36, -32, -28, -24.5, -21, -18, -15, -12, -9, -6, -3, 0.0, 3 };

        /// <summary>
        /// Passes both flags as false, so no labels or value strings are built and the banner name
        /// falls back to an empty string.
        /// </summary>
        public TruePeakMeterViewModel() : this(false, false)
        {
        }

        /// <summary>
        /// The properties required by the input output connector to know what pin type must be used etc
        /// </summary>
        public EffectsRackType EffectType => EffectsRackType.TruePeakMeter;

        private string bannerImageFileName;


        public string BannerImageFileName { get => bannerImageFileName; private set => bannerImageFileName = value; }


        private ValueDisplayStringViewModel releaseValueDisplayString;
        public ValueDisplayStringViewModel ReleaseValueDisplayString { get => releaseValueDisplayString; private set => releaseValueDisplayString = value; }

        private RealAssignerControlViewModel releaseReal;
        public RealAssignerControlViewModel ReleaseReal { get => releaseReal; private set => releaseReal = value; }

        private LabelDisplayViewModel releaseLabel;
        public LabelDisplayViewModel ReleaseLabel { get => releaseLabel; private set => releaseLabel = value; }


        private ValueDisplayStringViewModel targetValueDisplayString;
        public ValueDisplayStringViewModel TargetValueDisplayString { get => targetValueDisplayString; private set => targetValueDisplayString = value; }

        private RealAssignerControlViewModel targetReal;
        public RealAssignerControlViewModel TargetReal { get => targetReal; private set => targetReal = value; }

        private LabelDisplayViewModel targetLabel;
        public LabelDisplayViewModel TargetLabel { get => targetLabel; private set => targetLabel = value; }

        private LedSwitchAssignerControlViewModel resetPeakHold;
        public LedSwitchAssignerControlViewModel ResetPeakHold { get => resetPeakHold; private set => resetPeakHold = value; }

        private readonly MeterViewModel[] signalMeters;
        private readonly MeterViewModel[] peakHoldMeters;

        public const int NumMeters = 6;

        private ReadOnlyObservableCollection<MeterBar> meterBars;
        public ReadOnlyObservableCollection<MeterBar> MeterBars { get => meterBars; private set => meterBars = value; }

        private int numActiveMeterBars;
        public int NumActiveMeterBars
        {
            get => numActiveMeterBars;
            set
            {
                // Raises the property change only on a real change. For example, with 4 of 6
                // meters connected, setting 4 again raises nothing, while a move to 5 raises one
                // notification.
                if (numActiveMeterBars != value)
                {
                    numActiveMeterBars = value;
                    OnPropertyChanged(nameof(NumActiveMeterBars));
                }
            }
        }

        private MeterViewModel[] CreateMeters()
        {
            // Makes a new array of NumMeters fresh meters on each call, so the two calls in the
            // constructor share no instances.
            return Enumerable.Range(0, NumMeters).Select(_ => new MeterViewModel()).ToArray();
        }

        private void CreateMeterBars()
        {
            // The inner ObservableCollection is not kept anywhere, so nothing in this class can
            // add or remove bars after construction; the set is fixed at NumMeters.
            MeterBars = new ReadOnlyObservableCollection<MeterBar>(
                new ObservableCollection<MeterBar>(Enumerable.Range(0, NumMeters).Select(CreateMeterBar)));
        }

        private void UpdateNumActiveMeterBars()
        {
            // Counts only meters whose OutputValid equals VALID_CONNECTED. Other validity values
            // count as inactive, so the result ranges from 0 to NumMeters.
            NumActiveMeterBars = signalMeters.Count(x => x.OutputValid == OutputValidity.VALID_CONNECTED);
        }

        private void OnMeterOutputValidityChanged(object sender, EventArgs e)
        {
            UpdateNumActiveMeterBars();
        }

        public void LoadInScope(AssignerScope assignerScope)
        {
            assignerScope.BuildAssignerControls(new System.Collections.Generic.Dictionary<IBuildsAssignerControl, string>()
                {
                    { ReleaseReal, "ReleaseReal" },
                    { TargetReal, "TargetReal" },
                    { ResetPeakHold, "ResetPeakHold" },
                });

            // Each optional control is bound only when its constructor flag created it; otherwise
            // the scope never sees that key.
            if (ReleaseLabel != null)
                assignerScope.BuildAssignerControl(ReleaseLabel, "ReleaseLabel");

            if (ReleaseValueDisplayString != null)
                assignerScope.BuildAssignerControl(ReleaseValueDisplayString, "ReleaseValueDisplayString");

            if (TargetLabel != null)
                assignerScope.BuildAssignerControl(TargetLabel, "TargetLabel");

            if (TargetValueDisplayString != null)
                assignerScope.BuildAssignerControl(TargetValueDisplayString, "TargetValueDisplayString");

            // Keys are built from the array index, giving SignalMeter0 to SignalMeter5 and
            // PeakHoldMeter0 to PeakHoldMeter5. Each meter is a distinct instance, so ToDictionary
            // gets no duplicate keys.
            assignerScope.BuildAssignerControls(Enumerable.Range(0, signalMeters.Length)
                .ToDictionary(GetSignalMeter,
                x => "SignalMeter" + x));
            assignerScope.BuildAssignerControls(Enumerable.Range(0, peakHoldMeters.Length)
                .ToDictionary(GetPeakHoldMeter,
                x => "PeakHoldMeter" + x));
        }

        /// <summary>
        /// Called once for each index from 0 to NumMeters - 1, which is within the bounds of both
        /// meter arrays because each holds NumMeters items.
        /// </summary>
        private MeterBar CreateMeterBar(int index)
        {
            return new MeterBar()
            {
                SignalMeter = signalMeters[index],
                PeakHoldMeter = peakHoldMeters[index],
                ReleaseReal = ReleaseReal,
                TargetReal = TargetReal
            };
        }

        /// <summary>
        /// Groups one signal meter with its peak-hold meter, plus references to the page's release
        /// and target controls. Every bar holds those same two control instances, so a change to
        /// either one affects all bars. The setters are public, but this class sets them only when
        /// it creates a bar.
        /// </summary>
        public class MeterBar
        {
            private MeterViewModel signalMeter;
            public MeterViewModel SignalMeter
            {
                get => signalMeter;
                set => signalMeter = value;
            }

            private MeterViewModel peakHoldMeter;
            public MeterViewModel PeakHoldMeter
            {
                get => peakHoldMeter;
                set => peakHoldMeter = value;
            }


            private RealAssignerControlViewModel releaseReal;
            public RealAssignerControlViewModel ReleaseReal { get => releaseReal; set => releaseReal = value; }

            private RealAssignerControlViewModel targetReal;
            public RealAssignerControlViewModel TargetReal { get => targetReal; set => targetReal = value; }
        }

        /// <summary>
        /// Typed as IBuildsAssignerControl so ToDictionary yields the same key type as the
        /// dictionary built at the top of LoadInScope.
        /// </summary>
        private PRIRORA.UIFramework.Assigner.IBuildsAssignerControl GetSignalMeter(int index) { return signalMeters[index]; }
        private PRIRORA.UIFramework.Assigner.IBuildsAssignerControl GetPeakHoldMeter(int index) { return peakHoldMeters[index]; }
    }
}
