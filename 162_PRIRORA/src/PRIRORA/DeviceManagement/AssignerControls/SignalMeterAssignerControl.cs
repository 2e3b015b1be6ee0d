/*
 * Turns per-entry signal levels into bar-and-peak readings for one or more tile meter legs. Each
 * leg pairs a driver, a bar info and a LevelState built from that leg's range info, all at the
 * same index. UpdateLevel converts each entry's bar and peak values to dB and keeps the loudest of
 * each across the leg. Unless BallisticsAlreadyDone is set, it then moves the stored bar level
 * toward that target at a rate scaled by the time since the previous call. Prepare resets every
 * stored level to its initial dB.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

using PRIRORA.DisplayUtils.Meters;
using PRIRORA.MeterSlotsLib;
using PRIRORA.NetworkTypes;
using PRIRORA.UtilsLib;

namespace PRIRORA.DeviceManagement.AssignerControls
{
    public class SignalMeterAssignerControl : MeterAssignerControl
    {
        /// <summary>
        /// Holds the Stopwatch ticks of the previous UpdateLevel call. It is zero before the first
        /// call, so the first elapsed time is very large and the ballistic step is capped at the
        /// full gap, which puts the bar straight onto its target.
        /// </summary>
        private long m_lastLogTimestamp;
        private const MeterDisplayType MeterDisplayType = MeterDisplayType.Ballistic;

        /// <summary>
        /// Holds one leg's range limits in dB and in linear form, plus the bar level carried
        /// between UpdateLevel calls.
        /// </summary>
        private class LevelState
        {
            public LevelState(double minMeterdB, double maxMeterdB, double initialMeterdB)
            {
                m_minMeterdB = minMeterdB;
                m_maxMeterdB = maxMeterdB;
                // The linear limits are 10^(dB/20), read through properties whose fields are
                // assigned just above, so this order must hold. For example, -60 dB gives 0.001
                // and 0 dB gives 1.
                m_minSignalLevel = Math.Pow(10, 0.05 * MinMeterdB);
                m_maxSignalLevel = Math.Pow(10, 0.05 * MaxMeterdB);
                m_initialMeterdB = initialMeterdB;
                m_currentLevel = InitialMeterdB;
            }

            public double dBLevel { get => m_currentLevel; set => m_currentLevel = value; }
            public double MinSignalLevel => m_minSignalLevel;
            public double MaxSignalLevel => m_maxSignalLevel;

            public double MinMeterdB => m_minMeterdB;

            public double MaxMeterdB => m_maxMeterdB;

            public double InitialMeterdB => m_initialMeterdB;

            private double m_currentLevel;
            private readonly double m_minSignalLevel;
            private readonly double m_maxSignalLevel;
            private readonly double m_minMeterdB;
            private readonly double m_maxMeterdB;

            private readonly double m_initialMeterdB;
        }

        private readonly LevelState[] m_levelStates;

        public SignalMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IHasMeterRangeInfo meterRangeInfo,
            TileMeterDriver meterDriver)
            : this(name, regularity, regular, index, new[] { meterRangeInfo, }, new[] { meterDriver, }, false) { }

        public SignalMeterAssignerControl(
            string name,
            AssignerRegularity regularity,
            int regular,
            int index,
            IReadOnlyList<IHasMeterRangeInfo> meterRangeInfos,
            IReadOnlyList<TileMeterDriver> meterDrivers,
            bool useLargestPossibleFormat = false)
            : base(name, regularity, regular, index, meterDrivers, useLargestPossibleFormat)
        {
            // Range infos and drivers are paired by index, so both lists must have the same
            // nonzero length, and each leg gets its own LevelState.
            PriroraAssert.Assert(meterRangeInfos.Count == meterDrivers.Count);
            PriroraAssert.Assert(meterRangeInfos.Count > 0);
            this.m_levelStates = new LevelState[meterRangeInfos.Count];
            for (int i = 0; i < meterRangeInfos.Count; i++)
            {
                this.m_levelStates[i] = new LevelState(
                    meterRangeInfos[i].MinMeterdB,
                    meterRangeInfos[i].MaxMeterdB,
                    meterRangeInfos[i].InitialMeterdB);
            }
        }

        /// <summary>
        /// Runs the base preparation, then drops every leg back to its initial dB so ballistics
        /// restart from there rather than from the last shown level.
        /// </summary>
        public override void Prepare(PrepareEventArgs e)
        {
            base.Prepare(e);
            foreach (var level in m_levelStates)
            {
                level.dBLevel = level.InitialMeterdB;
            }
        }

        /// <summary>
        /// Maps a segment count of 0 to 12 onto an uneven dB scale, with 0 mapping to negative
        /// infinity. Any count outside that range yields 0 dB.
        /// </summary>
        public static double HuiSegmentsToDb(int nSegments)
        {
            switch (nSegments)
            {
                case 0:
                    return double.NegativeInfinity;
                case 1:
                    return -60;
                case 2:
                    return -50;
                case 3:
                    return -40;
                case 4:
                    return -30;
                case 5:
                    return -20;
                case 6:
                    return -14;
                case 7:
                    return -10;
                case 8:
                    return -8;
                case 9:
                    return -6;
                case 10:
                    return -4;
                case 11:
                    return -2;
                case 12:
                    return 0;
            }
            return 0;
        }

        public sealed override void UpdateLevel()
        {
            // work out the time since last calculation in seconds
            var timestamp = Stopwatch.GetTimestamp();
            var deltaTime = (double)(timestamp - m_lastLogTimestamp) / Stopwatch.Frequency;
            m_lastLogTimestamp = timestamp;

            // Each leg is computed on its own. A leg without bar info, or every leg while the
            // output is not Okay, is turned off and keeps its stored level.
            for (int i = 0; i < NumTileMeterLegs; i++)
            {
                var meterDriver = m_meterDrivers[i];
                var levelState = m_levelStates[i];
                var meterBarInfo = m_meterBarInfos[i];
                if (meterBarInfo == null || m_outputValidity != OutputValidity.Okay)
                {
                    meterDriver.TurnOff();
                    continue;
                }

                // Both targets start at the initial dB and only rise through Math.Max, so they
                // never fall below it. A leg with no entries, or with only NaN or non-positive
                // linear readings, targets the initial level.
                double barDb = levelState.InitialMeterdB;
                double peakDb = levelState.InitialMeterdB;
                var meterEntries = meterBarInfo.MeterEntries;
                bool isOverload = false;
                foreach (var meterEntry in meterEntries)
                {
                    var values = MeterSlotsLib.MeterSlots.GetRawAndPeakMeterValue(meterEntry);
                    double barMeterValueDb;
                    {
                        double barLin = values[0];
                        // Cases are tried in order: NaN, then segment-based entries, then values
                        // already in dB clamped to the range, then linear values clamped to the
                        // linear limits before 20·log10. For example, 0.1 gives -20 dB.
                        if (double.IsNaN(barLin))
                        {
                            barMeterValueDb = levelState.InitialMeterdB;
                        }
                        else if (meterEntry.IsDawMeter())
                        {
                            barMeterValueDb = HuiSegmentsToDb(Convert.ToInt32(barLin));
                        }
                        else if (ValuesAlreadydB)
                        {
                            barMeterValueDb = barLin;

                            if (barMeterValueDb < levelState.MinMeterdB)
                            {
                                // avoid being exactly at minimum
                                barMeterValueDb = levelState.MinMeterdB - 1e-9;
                            }
                            else if (barMeterValueDb > levelState.MaxMeterdB)
                            {
                                barMeterValueDb = levelState.MaxMeterdB;
                            }
                        }
                        else if (barLin <= 0)
                        {
                            barMeterValueDb = levelState.InitialMeterdB;
                        }
                        else
                        {
                            double barLevel = barLin;
                            {
                                // adjust to keep dB values sensible
                                if (barLevel < levelState.MinSignalLevel)
                                {
                                    // avoid being exactly at minimum
                                    barLevel = levelState.MinSignalLevel - 1e-9;
                                }
                                else if (barLevel > levelState.MaxSignalLevel)
                                {
                                    // In this branch barLevel is above MaxSignalLevel, so the
                                    // result is MaxSignalLevel.
                                    barLevel = Math.Min(levelState.MaxSignalLevel, barLevel);
                                }
                            }

                            barMeterValueDb = 20 * Math.Log10(barLevel);
                        }
                    }

                    double peakMeterValueDb;
                    {
                        // The peak takes the same cases as the bar but with no range clamping, so
                        // it can land outside MinMeterdB to MaxMeterdB.
                        double peakLin = values[1];
                        if (double.IsNaN(peakLin))
                        {
                            peakMeterValueDb = levelState.InitialMeterdB;
                        }
                        else if (meterEntry.IsDawMeter())
                        {
                            peakMeterValueDb = HuiSegmentsToDb(Convert.ToInt32(peakLin));
                        }
                        else if (ValuesAlreadydB)
                        {
                            peakMeterValueDb = peakLin;
                        }
                        else if (peakLin <= 0)
                        {
                            peakMeterValueDb = levelState.InitialMeterdB;
                        }
                        else
                        {
                            peakMeterValueDb = 20 * Math.Log10(peakLin);
                        }
                    }

                    // Overload is read only in historical mode, and once an entry reports it the
                    // remaining entries are not queried.
                    if (m_meterOverloadDisplayMode == MeterOverloadDisplayMode.Historical && !isOverload)
                    {
                        isOverload = MeterSlotsLib.MeterSlots.GetMeterOverload(meterEntry);
                    }

                    // The leg shows its loudest entry: with bar readings of -30 and -12 dB, the
                    // target is -12.
                    barDb = Math.Max(barDb, barMeterValueDb);
                    peakDb = Math.Max(peakDb, peakMeterValueDb);
                }

                if (BallisticsAlreadyDone)
                {
                    levelState.dBLevel = barDb;
                }
                else
                {
                    bool rising = barDb >= levelState.dBLevel;
                    // The scaled delta is multiplied by elapsed seconds, and the clamp keeps the
                    // step from passing the target. From -20 toward -10 at a rate of 100, 0.05 s
                    // gives a step of 5 and a level of -15. After 0.2 s the step of 20 is cut to
                    // 10, landing on -10.
                    double delta = MeterTableScale.GetScaledDeltaDb(rising, levelState.dBLevel, MeterDisplayType.Ballistic);
                    delta *= deltaTime;
                    if (rising)
                    {
                        delta = Math.Min(delta, barDb - levelState.dBLevel);
                    }
                    else
                    {
                        delta = Math.Max(delta, barDb - levelState.dBLevel);
                    }

                    levelState.dBLevel += delta;
                }

                // The smoothed bar, the unsmoothed loudest peak and the overload flag go to the
                // driver together.
                meterDriver.SendLevel(levelState.dBLevel, peakDb, isOverload);
            }
        }
    }
}
