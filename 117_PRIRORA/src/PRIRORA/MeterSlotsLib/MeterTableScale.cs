/*
 * Gives each meter display type a scale as an ascending array of labels, spaced evenly along the
 * meter, and converts between level and fill fraction by linear interpolation between neighbouring
 * labels. GetMeterFill maps a level to a fraction in [0, 1] and flips it for the inverted types.
 * GetDb maps a fraction back to a level. GetScaledDeltaDb takes an attack or release delta from
 * the arguments, MeterSettings or the fixed overview values, and scales it by a factor for the
 * band the current level is in. The string helpers dump these tables as pipe-separated text.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.MeterSlotsLib
{
    public static class MeterTableScale
    {
        #region meter label values

        /// <summary>
        /// Label arrays must stay ascending because both conversions run Array.BinarySearch on
        /// them. A label's position in its array, not its value, sets where it sits on the meter.
        /// </summary>
        private static readonly double[] SignalSmallX = { -42.0f, -36.0f, -24.0f, -18.0f, -12.0f, -6.0f, -3.0f, 0.0f };
        /// <summary>
        /// Xx arrays hold band start levels and the matching H arrays hold one factor per band, so
        /// each pair must have equal length. A level from one start up to the next uses that band's
        /// factor.
        /// </summary>
        private static readonly double[] SignalSmallXx = { -42.0f, -36.0f, -24.0f, -6.0f };
        private static readonly double[] SignalSmallH = { 0.5, 1, 0.5, 0.25 };
        private static readonly double[] SignalLargeX =
        {
            -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0
        };
        private static readonly double[] SignalLargeXx = { -42, -24, -20, -18, -3 };
        private static readonly double[] SignalLargeH = { 1, 2.0d / 3.0d, 1.0d / 3.0d, 0.5, 0.16666666666666666 };
        private static readonly double[] CompressorSmallX = { -42.0f, -36.0f, -24.0f, -18.0f, -12.0f, -6.0f, -3.0f, 0.0f, 3, 6 };
        private static readonly double[] CompressorSmallXx = { -42.0f, -36.0f, -24.0f, -6.0f };
        private static readonly double[] CompressorSmallH = { 0.5, 1, 0.5, 0.25 };
        static private readonly double[] CompressorSmallResolutionx = { -24.0f, -18.0f, -12.0f, -6.0f, -3.0f, 0.0f };
        static private readonly double[] NoiseRangex = { -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0 };
        static private readonly double[] VerticalIndicatorsx = { 0, 3, 6, 12, 18, 24 };
        static private readonly double[] MsLoudnessHistogramBarsx = { 20, 40, 60, 80, 100, 120, 140 };
        static private readonly double[] MsLoudnessHistogramBarsXX = { -120, -100, -80, -60, -40, -20, 0 };
        private static readonly double[] PhaseScopeSignalx = { -60, -42, -36, -30, -24, -20, -18, -15, -12, -9, -6, -3, -2, -1, 0 };
        private static readonly double[] PhaseScopeSignalxx = { -60, -42, -24, -20, -18, -3 };
        private static readonly double[] PhaseScopeGeodesicHardness = { +1.0f, 1.0d / 3, 2.0d / 9, 1.0d / 9, 1.0d / 6, 1.0d / 18 };
        private static readonly double[] BroadcastSignalLabelx = { -60, -50, -40, -30, -18, -12, -6, -3, 0 };
        private static readonly double[] BroadcastSignalx = { -60, -30, -18, -6 };
        private static readonly double[] BroadcastSignalGeodesicHardness = { +5.0d / 6, 1, 1.0d / 2, 1.0d / 4 };
        private static readonly double[] OriginalBlitsBarGraphx = { -60, -50, -40, -30, -18, -12, -6, -3, 0 };
        private static readonly double[] PathAutoMixx = { -18, -12, -6, -3, 0 };
        private static readonly double[] FourteenSegmentNoiseRangex = { -24, -18, -15, -12, -9, -6, -4.5, -3, -1.5, 0 };
        private static readonly double[] VeryShortLoudnessHistogramBarsx = { -45, -42, -39, -36, -32, -28, -23, -18, -15, -12, -9, -6, -3, 0, 3, 6, 9 };
        /// <summary>
        /// LufsX is built from this array by a static initializer, and static initializers run in
        /// textual order, so this declaration must stay above it.
        /// </summary>
        private static readonly double[] DirectiveOnex =
        {
            -38, -36, -34, -32, -30, -28,
            -25.5, -23, -20.5, -18, -16.5,
            -15, -13.5, -12, -10.5, -9, -7.5,
            -6, -4.5, -3, -1.5, 0, 1.5,
            3, 4.5, 6, 7.5, 9, 10.5,
            12, 13.5, 15, 16.5, 18
        };
        private static readonly double[] AutoGain9x =
        {
            -42, -36, -24, -18, -12, -6, -3, 0
        };

        private static readonly double[] BbcPpmx = {
            -44.702701,
            -30.0, -26.0, -22.0, -18.0,
            -14.0, -10.0, -6.0, 5.027026
        };

        private static readonly double[] BusCompx =
        {
            -24, -20, -16, -12, -8, -4, 0
        };

        private static readonly double[] TruePeakx =
        {
            -60, -50, -40, -38, -36, -32, -28, -24.5, -21, -18, -15, -12, -9, -6, -3, 0, 3
        };
        private static readonly double[] TruePeakXx = { -60, -40, -36, -28, -21 };
        private static readonly double[] TruePeakH = { 1, 1.0d / 5, 2.0d / 5, 7.0d / 20, 3.0d / 10 };

        private static readonly double[] GenericNeedlex =
        {
            -32, -18, -12, -8, -4, -2, 0
        };

        private static readonly double[] PrimarySourceExpanderLevelx =
        {
            -42, -36, -30, -24, -18, -12, -6, 0
        };
        private static readonly double[] PrimarySourceExpanderDuckLevelx =
        {
            -42, -36, -30, -24, -18, -12, -6, 0, 6, 12
        };
        private static readonly double[] PrimarySourceExpanderGrx =
        {
            -42, -36, -30, -24, -18, -12, -6, 0
        };

        /// <summary>
        /// The VU meter's scale marks, in VU (dB about the reference).
        /// </summary>
        private static readonly double[] VuX = { -20, -10, -7, -5, -3, -2, -1, 0, 1, 2, 3 };

        /// <summary>
        /// The EBU R128 programme loudness target, in LUFS.
        /// </summary>
        private const double EbuR128TargetLufs = -23;

        /// <summary>
        /// The +18 loudness scale (LoudnessPlus18's labels, in LU about the target) moved onto absolute LUFS for the
        /// EBU R128 target: -61 to -5 LUFS.
        /// </summary>
        private static readonly double[] LufsX = Array.ConvertAll(DirectiveOnex, lu => lu + EbuR128TargetLufs);
        #endregion



        /// <summary>
        /// Returns the delta for scaled evolution due to the level of the input signal.
        /// </summary>
        /// <param name="inAttackPhase">If the meter is in attack phase</param>
        /// <param name="curDb">The current value of the meter.</param>
        /// <param name="meterType">The meter type to get the default attack and release rate.</param>
        /// <param name="attackDeltaDb">Attack rate override. Or null to use the meter settings</param>
        /// <param name="releaseDeltaDb">Release rate override. Or null to use the meter settings</param>
        /// <returns>The scaled delta in dB</returns>
        public static double GetScaledDeltaDb(bool inAttackPhase, double curDb, MeterDisplayType meterType, double? attackDeltaDb = null, double? releaseDeltaDb = null)
        {
            double[] dBs, hardNess;
            double baseDelta;
            // Explicit override arguments win over MeterSettings, but the SignalOverview case
            // replaces either one.
            if (inAttackPhase)
            {
                baseDelta = attackDeltaDb ?? MeterSettings.Instance.AttackDelta;
            }
            else
            {
                baseDelta = releaseDeltaDb ?? MeterSettings.Instance.ReleaseDelta;
            }

            // Only the listed types get band scaling; every other type returns the base delta
            // unchanged.
            switch (meterType)
            {
                case MeterDisplayType.SignalSmall:
                    dBs = SignalSmallXx;
                    hardNess = SignalSmallH;
                    break;
                case MeterDisplayType.SignalLarge:
                    dBs = SignalLargeXx;
                    hardNess = SignalLargeH;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    dBs = CompressorSmallXx;
                    hardNess = CompressorSmallH;
                    break;
                // Overview meters ignore both the overrides and the live settings, and scale the
                // fixed OverviewAttackDelta or OverviewReleaseDelta (2000 or -40).
                case MeterDisplayType.SignalOverview:
                    dBs = SignalSmallXx;
                    hardNess = SignalSmallH;
                    var od = inAttackPhase
                        ? MeterSettings.OverviewAttackDelta
                        : MeterSettings.OverviewReleaseDelta;
                    baseDelta = od;
                    break;

                case MeterDisplayType.PhaseScopeSignal:
                    dBs = PhaseScopeSignalxx;
                    hardNess = PhaseScopeGeodesicHardness;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    dBs = BroadcastSignalx;
                    hardNess = BroadcastSignalGeodesicHardness;
                    break;

                case MeterDisplayType.TruePeak:
                    dBs = TruePeakXx;
                    hardNess = TruePeakH;
                    break;

                default:
                    return baseDelta;
            }
            // For SignalSmall bands {-42, -36, -24, -6}, -30 is not found and -24 at index 2 is
            // the next larger, so the search returns ~2 = -3, giving band 1 and factor 1. Exactly
            // -24 gives index 2 and factor 0.5. A level of 0 is above every start, returns ~4 =
            // -5, and gives band 3 and factor 0.25.
            int index = Array.BinarySearch(dBs, curDb);
            double factor = 1.0;
            // Find the appropriate index
            // If there was no match, Array.BinarySearch will return the
            // bitwise complement of the index of the first element greater
            // than value, or a negative number if there is no such element.
            if (index < 0)
            {
                // -1 means the level is below the first band start, such as -50, so the factor
                // stays 1.0. A NaN level also ends here because Double.CompareTo orders NaN below
                // every number.
                if (index != -1) // return default value in this case
                {
                    index = ~index; // Get bitwise complement
                    index = index - 1;
                    factor = hardNess[index];
                }
            }
            else
            {
                factor = hardNess[index];
            }
            // A SignalSmall release at the initial rate near -30 dB returns -40 × 1 = -40.
            return baseDelta * factor;
        }

        /// <summary>
        /// Transforms a set level of a meter from dB into the range [0, 1],
        /// suitable for use in the visual layer.
        /// </summary>
        /// <param name="dbLevel">Input level for a meter of type meterType.</param>
        /// <returns>Value in the range [0, 1], based on the supplied level.</returns>
        /// <param name="meterType">MeterType for transformation.</param>
        public static double GetMeterFill(double dbLevel, MeterDisplayType meterType)
        {
            // Labels returns null for types it does not list, so meterType must be one of those it
            // lists.
            var cv = Labels(meterType);
            // BiDirectional mirrors negative levels: -9 is placed like 9, between 6 and 12 on {0,
            // 3, 6, 12, 18, 24}, giving (2 + 3/6) / 5 = 0.5.
            if (meterType == MeterDisplayType.BiDirectional &&
                dbLevel < 0)
                dbLevel = -1 * dbLevel;
            int maxIndex = cv.Length - 1;
            int index = Array.BinarySearch(cv, dbLevel);
            double toReturn;
            // Find the appropriate index
            // If there was no match, Array.BinarySearch will return the
            // bitwise complement of the index of the first element greater
            // than value, or a negative number if there is no such element.
            if (index < 0)
            {
                // Below the first label the meter is empty.
                if (index == -1)
                {
                    toReturn = 0;
                }
                else
                {
                    index = ~index; // Get bitwise complement
                    index = index - 1;
                    // Above the last label the search returns ~Length, which becomes maxIndex
                    // here, so the meter is full.
                    if (index == maxIndex)
                    {
                        toReturn = 1.0d;
                    }
                    else
                    {
                        double lLevel = cv[index], rLevel = cv[index + 1];
                        // Each gap between labels gets an equal share of the travel. For
                        // SignalSmall, -15 is halfway between -18 (index 3) and -12, giving (3 +
                        // 0.5) / 7 = 0.5.
                        toReturn = (index + (dbLevel - lLevel) / (rLevel - lLevel)) / maxIndex;
                    }
                }
            }
            else
            {
                // An exact match sits at its index's share, so -6 on SignalSmall gives 5 / 7.
                toReturn = (double)index / maxIndex;
            }

            // Applied after the lookup, so for inverted types a level at the first label fills
            // completely and one at the last label gives an empty meter.
            if (IsInverted(meterType))
            {
                toReturn = 1.0d - toReturn;
            }

            return toReturn;
        }

        /// <summary>
        /// Extension method listing the types whose fill runs from the opposite end; GetMeterFill
        /// applies it and GetDb does not.
        /// </summary>
        public static bool IsInverted(this MeterDisplayType meterType)
        {
            return  meterType == MeterDisplayType.CompressorLarge 
                || meterType == MeterDisplayType.CompressorSmall
                || meterType == MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution
                || meterType == MeterDisplayType.BusComp
                || meterType == MeterDisplayType.GenericGainReductionNeedle
                || meterType == MeterDisplayType.PrimarySourceExpanderGainReduction;
        }

        /// <summary>
        /// Transforms a set level of a meter output in the range [0, 1]
        /// into the corresponding dB value.
        /// </summary>
        /// <param name="signalLevelProp">Input level in the range [0, 1].</param>
        /// <returns>A dB value corresponding to the supplied proportion.</returns>
        /// <param name="meterType">MeterType for transformation.</param>
        public static double GetDb(double signalLevelProp, MeterDisplayType meterType)
        {
            var cv = Labels(meterType);
            int cvLength = cv.Length;
            // signalLevelProp is expected in [0, 1]. Values below 0, or at or above 1 + 1/(n - 1)
            // for n labels, give an index outside the label array.
            int index = (int)Math.Floor(signalLevelProp * (cvLength - 1));
            if (index == cvLength - 1)
                return cv[index];

            // SignalSmall at 0.5 gives 3.5 on its 0 to 7 index scale, so it uses -18 and -12 and
            // returns -18 + 6 × 0.5 = -15, matching the GetMeterFill example. No inversion or
            // mirroring is applied here.
            double lval = cv[index];
            double rVal = cv[index + 1];
            // return value between [lval, rVal] based on how close we are to index's true value. 
            return lval + (rVal - lval) * ((signalLevelProp * (cvLength - 1)) - index);
        }
        /// <summary>
        /// Gets the double array of scale values for specific MeterDisplayType
        /// </summary>
        /// <param name="meterDisplayType">The meter type.</param>
        /// <returns>The double array of scale values for specific MeterDisplayType</returns>
        public static double[] Labels(MeterDisplayType meterDisplayType)
        {
            // Several types share one array, such as SignalSmall and SignalOverview; types not
            // listed get null.
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    return SignalSmallX;
                case MeterDisplayType.SignalLarge:
                    return SignalLargeX;
                case MeterDisplayType.SignalOverview:
                    return SignalSmallX;
                case MeterDisplayType.CompressorLarge:
                    return NoiseRangex;
                case MeterDisplayType.CompressorSmall:
                    return CompressorSmallResolutionx;
                case MeterDisplayType.SignalOverloadable:
                    return CompressorSmallX;
                case MeterDisplayType.BiDirectional:
                    return VerticalIndicatorsx;
                case MeterDisplayType.Spl:
                    return MsLoudnessHistogramBarsx;
                case MeterDisplayType.SplFs:
                    return MsLoudnessHistogramBarsXX;
                case MeterDisplayType.AutoGain:
                    return AutoGain9x;
                case MeterDisplayType.PhaseScopeSignal:
                    return PhaseScopeSignalx;
                case MeterDisplayType.BroadcastSignal:
                    return BroadcastSignalLabelx;
                case MeterDisplayType.BlitsProgressBar:
                    return OriginalBlitsBarGraphx;
                case MeterDisplayType.PathAutoMix:
                    return PathAutoMixx;
                case MeterDisplayType.CompressorSmallRangeWithBroadcastSignalResolution:
                    return FourteenSegmentNoiseRangex;
                case MeterDisplayType.LoudnessPlus9:
                    return VeryShortLoudnessHistogramBarsx;
                case MeterDisplayType.LoudnessPlus18:
                    return DirectiveOnex;
                case MeterDisplayType.TruePeak:
                    return TruePeakx;
                case MeterDisplayType.BbcPpm:
                    return BbcPpmx;
                case MeterDisplayType.BusComp:
                    return BusCompx;
                case MeterDisplayType.GenericGainReductionNeedle:
                    return GenericNeedlex;
                case MeterDisplayType.PrimarySourceExpanderLevel:
                    return PrimarySourceExpanderLevelx;
                case MeterDisplayType.PrimarySourceExpanderDuckLevel:
                    return PrimarySourceExpanderDuckLevelx;
                case MeterDisplayType.PrimarySourceExpanderGainReduction:
                    return PrimarySourceExpanderGrx;
                case MeterDisplayType.VU_20_A:
                    return VuX;
                case MeterDisplayType.LUFS:
                    return LufsX;
                default:
                    return null;
            }
        }

        public static double MinScaleVal(MeterDisplayType meterDisplayType)
        {
            // The first and last labels are the scale's ends; MeterScaleLaw.UseMe compares control
            // travel against them.
            return Labels(meterDisplayType)[0];
        }

        public static double MaxScaleVal(MeterDisplayType meterDisplayType)
        {
            var cv = Labels(meterDisplayType);
            return cv[cv.Length - 1];
        }

        public static string ScaleValuesAndLevelsAsString(MeterDisplayType meterDisplayType)
        {
            var rv = "";
            var d = Labels(meterDisplayType);
            for (var i = 0; i < d.Length; i++)
            {
                // Each entry is label:fill, so SignalSmall starts with -42:0 and ends with 0:1.
                rv += (d[i] + ":" + GetMeterFill(d[i], meterDisplayType));
                // The separator goes only between entries, so there is no trailing pipe.
                if (i < d.Length - 1) rv += "|";
            }
            return rv;
        }

        public static string ChangePointsAsString(MeterDisplayType meterDisplayType)
        {
            var rv = "";
            double[] d;
            // Follows the band choice in GetScaledDeltaDb, and unlisted types report the
            // SignalSmall bands.
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    d = SignalSmallXx;
                    break;
                case MeterDisplayType.SignalLarge:
                    d = SignalLargeXx;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    d = CompressorSmallXx;
                    break;
                case MeterDisplayType.SignalOverview:
                    d = SignalSmallXx;
                    break;

                case MeterDisplayType.PhaseScopeSignal:
                    d = PhaseScopeSignalxx;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    d = BroadcastSignalx;
                    break;
                case MeterDisplayType.TruePeak:
                    d = TruePeakXx;
                    break;

                default:
                    d = SignalSmallXx;
                    break;
            }
            for (var i = 0; i < d.Length; i++)
            {
                rv += d[i];
                if (i < d.Length - 1) rv += "|";
            }
            return rv;
        }

        public static string DeltaScalesAsString(MeterDisplayType meterDisplayType)
        {
            var rv = "";
            double[] d;
            // These factors line up position by position with the bands from ChangePointsAsString,
            // and the default again reports SignalSmall.
            switch (meterDisplayType)
            {
                case MeterDisplayType.SignalSmall:
                    d = SignalSmallH;
                    break;
                case MeterDisplayType.SignalLarge:
                    d = SignalLargeH;
                    break;
                case MeterDisplayType.SignalOverloadable:
                    d = CompressorSmallH;
                    break;
                case MeterDisplayType.SignalOverview:
                    d = SignalSmallH;
                    break;

                case MeterDisplayType.PhaseScopeSignal:
                    d = PhaseScopeGeodesicHardness;
                    break;
                case MeterDisplayType.BroadcastSignal:
                    d = BroadcastSignalGeodesicHardness;
                    break;
                case MeterDisplayType.TruePeak:
                    d = TruePeakH;
                    break;

                default:
                    d = SignalSmallH;
                    break;
            }
            for (var i = 0; i < d.Length; i++)
            {
                rv += d[i];
                if (i < d.Length - 1) rv += "|";
            }
            return rv;
        }

    }
}
