/*
 * Holds the shared meter ballistics settings: the attack and release rates with the deltas derived
 * from them, and the peak and overload hold durations. Each setting has a backing field, a
 * MeterSettingRealGenericFunction made by CreateAssignerFunctions, and a FunctionViewerControl
 * made by CreateAssignerControls. Setting a property from code updates the field and pushes the
 * value into the generic function. Each viewer's ValueChanged handler writes incoming values
 * straight into the field. Before CreateAssignerFunctions runs, the null-conditional calls skip
 * the push, so the properties act as plain stored values.
 */
using System;
using PRIRORA.AssignerLib;
using PRIRORA.AssignerLib.FunctionViewer;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.MeterSlotsLib
{
    public class MeterSettings : Singleton<MeterSettings>
    {
        #region const
        public const bool TimerMeters = true;

        /// <summary>
        /// Stored in place of any peak hold above PeakHoldDurationMax; MeterSlotSafe tests for this
        /// value to hold without limit.
        /// </summary>
        public const int PeakHoldInfinity = 11;
        /// <summary>
        /// Stored in place of any overload hold above OverloadHoldDurationMax, and read the same
        /// way by MeterSlotSafe.
        /// </summary>
        public const int OverLoadInfinity = 61;


        public const double FpMeterUpdateMs = 40;
        public const double NeedleMeterUpdateMs = 8;
        public const double MdMeterUpdateMs = 10;
        public const double OverviewMeterUpdateMs = 40;
        public const double SsMeterUpdateMs = 40;
        public const double CsMeterUpdateMs = 10;
        public const double FftUpdateMs = 40;
        public const double PhaseScopeUpdateMs = 40;
        public const double TextMeterUpdateMs = 100;

        public const double LiveTabletMeterUpdateMs = 40; // 25Hz

        public const double AttackRateMinInstant = 0;
        public const double AttackRateMinDefault = 1;
        public const double AttackRateMax = 100;
        public const double AttackRateInit = 10;
        public const double ReleaseRateMin = 100;
        public const double ReleaseRateMax = 2500;
        public const double ReleaseRateInit = 500;

        public const double PeakHoldDurationMin = 0;
        public const double PeakHoldDurationMax = 10;
        public const double PeakHoldDurationInit = 1;
        public const double OverloadHoldDurationMin = 0;
        public const double OverloadHoldDurationMax = 60;
        public const double OverloadHoldDurationInit = 5;

        #endregion

        #region parameters

        /// <summary>
        /// Computed once from the initial rates, giving 2000 and -40, so overview meter ballistics
        /// do not follow later AttackRate or ReleaseRate changes.
        /// </summary>
        public static readonly double OverviewAttackDelta = RateToDelta(AttackRateInit, true);
        public static readonly double OverviewReleaseDelta = RateToDelta(ReleaseRateInit, false);

        private static double meterUpdateMs = FpMeterUpdateMs;
        public static double MeterUpdateMs
        {
            get => meterUpdateMs;
            set => meterUpdateMs = value;
        }

        private MeterSettingRealGenericFunction _attackRate;
        private MeterSettingRealGenericFunction _peakHoldDurationAm;
        public double PeakHoldDuration
        {
            get => _peakHoldDuration;
            set
            {
                // Any value above 10 becomes the marker 11, so 10.5 is stored as 11. Values at or
                // below 10, including negatives, are kept as given.
                if (value > PeakHoldDurationMax) value = PeakHoldInfinity;
                _peakHoldDuration = value;
                // Null until CreateAssignerFunctions runs; until then only the field changes.
                _peakHoldDurationAm?.SetValue(new RealValueEventArgs(_peakHoldDuration), false);
            }
        }
        private double _peakHoldDuration = PeakHoldDurationInit;
        private FunctionViewerControl _peakHoldDurationFv;
        private void OnPeakHoldDurationChanged(object sender, EventArgs e)
        {
            // Writes the field directly, so a value arriving from the viewer skips the setter's
            // infinity clamp and is not pushed back to the generic function.
            if (_peakHoldDurationFv.Value is RealValueEventArgs reva) _peakHoldDuration = reva.RealValue;
        }

        private MeterSettingRealGenericFunction _overloadHoldDurationAm;

        public double OverloadHoldDuration
        {
            get => _overloadHoldDuration;
            set
            {
                // Above 60 becomes the marker 61; for example, 75 is stored as 61.
                if (value > OverloadHoldDurationMax) value = OverLoadInfinity;
                _overloadHoldDuration = value;
                _overloadHoldDurationAm?.SetValue(new RealValueEventArgs(_overloadHoldDuration), false);
            }
        }
        private double _overloadHoldDuration = OverloadHoldDurationInit;
        private FunctionViewerControl _overloadHoldDurationFv;
        private void OnOverloadHoldDurationChanged(object sender, EventArgs e)
        {
            // Like the peak hold handler, this bypasses the setter and its clamp.
            if (_overloadHoldDurationFv.Value is RealValueEventArgs reva) _overloadHoldDuration = reva.RealValue;
        }

        private int _attackRateSetting = (int) AttackRateInit;

        public int AttackRate
        {
            get => _attackRateSetting;
            set
            {
                _attackRateSetting = value;
                _attackRate?.SetValue(new RealValueEventArgs(_attackRateSetting), false);
                // Recomputed on every change so AttackDelta never lags the rate; for example, a
                // rate of 10 gives 2000.
                _attackDelta = RateToDelta(_attackRateSetting, true);
            }
        }
        private FunctionViewerControl _attackRateFv;
        private void OnAttackRateChanged(object sender, EventArgs e)
        {
            if (_attackRateFv.Value is RealValueEventArgs reva)
            {
                // The setting is stored as an int, so the value is read as one. The delta is
                // recomputed here because the setter is bypassed.
                _attackRateSetting = reva.RealValueAsInt;
                _attackDelta = RateToDelta(_attackRateSetting, true);
            }
        }

        private double _attackDelta = RateToDelta(AttackRateInit, true);
        public double AttackDelta => _attackDelta;

        private MeterSettingRealGenericFunction _releaseRate;
        private int _releaseRateSetting = (int) ReleaseRateInit;

        public int ReleaseRate
        {
            get => _releaseRateSetting;
            set
            {
                _releaseRateSetting = value;
                _releaseRate?.SetValue(new RealValueEventArgs(_releaseRateSetting), false);
                // Release deltas come out negative; 500 gives -40 and 2500 gives -8.
                _releaseDelta = RateToDelta(_releaseRateSetting, false);
            }
        }
        private FunctionViewerControl _releaseRateFv;
        private void OnReleaseRateChanged(object sender, EventArgs e)
        {
            if (_releaseRateFv.Value is RealValueEventArgs reva)
            {
                // Same bypass of the setter as the attack handler, with the release delta
                // recomputed here.
                _releaseRateSetting = reva.RealValueAsInt;
                _releaseDelta = RateToDelta(_releaseRateSetting, false);
            }
        }


        private double _releaseDelta = RateToDelta(ReleaseRateInit, false);

        public double ReleaseDelta => _releaseDelta;
        #endregion

        #region methods

        public void CreateAssignerFunctions()
        {
            // With the instant option the attack range starts at 0, which RateToDelta treats like
            // a rate of 1.
            var ar = Options.Options.IsMeterBallisticAttackRateInstant ? MeterSettings.AttackRateMinInstant : MeterSettings.AttackRateMinDefault;
            _attackRate = new MeterSettingRealGenericFunction("MeterAttackRate", 0,
                AssignerRegularity.View, 0, AttackRateInit, ar, AttackRateMax,
                new[] { "Att", "Attack Ratio" });

            _releaseRate = new MeterSettingRealGenericFunction("MeterReleaseRate", 0,
                AssignerRegularity.View,
                0, ReleaseRateInit, ReleaseRateMin, ReleaseRateMax, new[] { "Rel", "Release Ratio" });

            _peakHoldDurationAm = new MeterSettingRealGenericFunction("MeterPeakHoldDuration",
                        0, AssignerRegularity.View,
                        0, PeakHoldDurationInit, PeakHoldDurationMin, PeakHoldDurationMax, new[] { "PkH", "Peak Hold Duration" });

            _overloadHoldDurationAm = new MeterSettingRealGenericFunction("MeterOverloadHoldDuration", 0,
                AssignerRegularity.View,
                0, OverloadHoldDurationInit, OverloadHoldDurationMin, OverloadHoldDurationMax, new[] { "OvH", "Overload Hold Duration" });

            // The viewer controls are created here as well, after all four functions exist.
            CreateAssignerControls();

        }

        public void CreateAssignerControls()
        {
            // Each viewer's NetworkFunctionId uses the same name, View regularity and index 0 as
            // the matching function built in CreateAssignerFunctions.
            _attackRateFv = new FunctionViewerControl(
                new NetworkFunctionId(("MeterAttackRate"),
                    AssignerRegularity.View, 0, 0,
                    AssignerFunctionLocation.ViewTab));
            _attackRateFv.ValueChanged += OnAttackRateChanged;
            _releaseRateFv = new FunctionViewerControl(
                new NetworkFunctionId(("MeterReleaseRate"),
                    AssignerRegularity.View, 0, 0,
                    AssignerFunctionLocation.ViewTab));
            _releaseRateFv.ValueChanged += OnReleaseRateChanged;
            _peakHoldDurationFv = new FunctionViewerControl(
                new NetworkFunctionId("MeterPeakHoldDuration",
                    AssignerRegularity.View, 0, 0,
                    AssignerFunctionLocation.ViewTab));
            _peakHoldDurationFv.ValueChanged += OnPeakHoldDurationChanged;
            _overloadHoldDurationFv = new FunctionViewerControl(
                new NetworkFunctionId(("MeterOverloadHoldDuration"),
                    AssignerRegularity.View, 0, 0,
                    AssignerFunctionLocation.ViewTab));
            _overloadHoldDurationFv.ValueChanged += OnOverloadHoldDurationChanged;
        }

        /// <summary>
        /// Delta is 20000 / rate, negated for release, so attack 10 gives 2000 and release 500
        /// gives -40. Rates of zero or below count as 1, so an instant attack of 0 gives 20000 and
        /// division by zero cannot occur.
        /// </summary>
        public static double RateToDelta(double rate, bool attack)
        {
            var r = rate > 0 ? rate : 1;
            if (!attack) r *= -1;
            return 20000 / r;
        }

        #endregion
    }
}
