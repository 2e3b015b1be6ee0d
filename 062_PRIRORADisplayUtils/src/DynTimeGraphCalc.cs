/*
 * Builds a normalised envelope curve for a dynamics time-response graph. The attack, hold and
 * release times are each scaled against their own maximum, and they split the x-axis into segments
 * that ramp from 0 up to 1, stay at 1, then fall back to 0. Setters store values under a lock and
 * call Recalculate only when something changed. Recalculate refills the shared plot array and
 * raises GraphChanged, and GetPlotValueArray hands readers a copy.
 */
using System;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Class to calculate data for plotting graphs of dynamics time response - attack, hold, release
    /// curves.
    /// </summary>
    public class DynTimeGraphCalc
    {
        /// <summary>
        /// SetNumPoints raises any smaller count to this, so the x-axis always has at least four
        /// points.
        /// </summary>
        public const int MinNumPoints = 4;
        /// <summary>
        /// The value at the top of each plot.
        /// </summary>
        private const double PlotRange = 1;

        /// <summary>
        /// Guards the point count, times, segment positions and plot array, so a copy taken by
        /// GetPlotValueArray is never half-filled.
        /// </summary>
        private readonly object _DataLock = new object();

        private int _NumPoints;
        private double _MaxAttackTime;
        private double _MaxHoldTime;
        private double _MaxReleaseTime;

        private double _AttackTime;
        private double _HoldTime;
        private double _ReleaseTime;

        /// <summary>
        /// Fractional x positions where attack, hold and release end; each builds on the one
        /// before, so attack &lt;= hold &lt;= release.
        /// </summary>
        private double _AttackPoint;
        private double _HoldPoint;
        private double _ReleasePoint;

        /// <summary>
        /// Ordinates of the points to be plotted
        /// </summary>
        private double[] _PlotValues;

        private DynTimePlotType _PlotType;

        public DynTimeGraphCalc(int numPoints, DynTimePlotType initPlotType)
        {
            _PlotType = initPlotType;
            _AttackTime = 0;
            _HoldTime = 0;
            _ReleaseTime = 0;
            _AttackPoint = 0;
            _HoldPoint = 0;
            _ReleasePoint = 0;
            // With every time 0, all three positions collapse to 0, so the first curve is 1 at
            // point 0 and 0 after it (inverted for a Release plot).
            _MaxAttackTime = 1;
            _MaxHoldTime = 1;
            _MaxReleaseTime = 1;

            SetNumPoints(numPoints);
        }

        public int NumPoints => _NumPoints;

        public DynTimePlotType PlotType
        {
            get => _PlotType;
            set
            {
                if (_PlotType != value)
                {
                    _PlotType = value;
                    Recalculate();
                }
            }
        }

        public int AttackPoint => ToPoint(_AttackPoint);
        public int HoldPoint => ToPoint(_HoldPoint);
        public int ReleasePoint => ToPoint(_ReleasePoint);

        public event EventHandler GraphChanged;

        /// <summary>
        /// Clamps to the plotted range before converting; Convert.ToInt32 rounds to the nearest
        /// integer, with ties going to the even value.
        /// </summary>
        private int ToPoint(double pos) =>
            Convert.ToInt32(RangeLimitHelper.RangeLimit(pos, 0d, _NumPoints - 1d));

        public void SetNumPoints(int numPoints)
        {
            numPoints = Math.Max(numPoints, MinNumPoints);

            lock (_DataLock)
            {
                _NumPoints = numPoints;
                // A new array is allocated, so copies already returned by GetPlotValueArray keep
                // the old curve.
                _PlotValues = new double[_NumPoints];
            }

            Recalculate();
        }

        /// <summary>
        /// Null arguments leave that maximum unchanged; a maximum of 0 gives its segment zero width
        /// instead of dividing by zero.
        /// </summary>
        public void SetMaxTimes(double? maxAttackTime = null, double? maxHoldTime = null, double? maxReleaseTime = null)
        {
            bool recalculate = false;

            lock (_DataLock)
            {
                if (maxAttackTime != null)
                {
                    recalculate |= maxAttackTime.Value != _MaxAttackTime;
                    _MaxAttackTime = maxAttackTime.Value;
                }

                if (maxHoldTime != null)
                {
                    recalculate |= maxHoldTime.Value != _MaxHoldTime;
                    _MaxHoldTime = maxHoldTime.Value;
                }

                if (maxReleaseTime != null)
                {
                    recalculate |= maxReleaseTime.Value != _MaxReleaseTime;
                    _MaxReleaseTime = maxReleaseTime.Value;
                }
            }

            if (recalculate)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// Only non-null values that differ from the stored ones cause a recalculation, and it runs
        /// after the lock is released.
        /// </summary>
        public void SetTimes(double? attackTime = null, double? holdTime = null, double? releaseTime = null)
        {
            bool recalculate = false;

            lock (_DataLock)
            {
                if (attackTime != null)
                {
                    recalculate |= attackTime.Value != _AttackTime;
                    _AttackTime = attackTime.Value;
                }

                if (holdTime != null)
                {
                    recalculate |= holdTime.Value != _HoldTime;
                    _HoldTime = holdTime.Value;
                }

                if (releaseTime != null)
                {
                    recalculate |= releaseTime.Value != _ReleaseTime;
                    _ReleaseTime = releaseTime.Value;
                }
            }

            if (recalculate)
            {
                Recalculate();
            }
        }

        /// <summary>
        /// If any time exceeds its maximum, this returns early, keeping the old curve and positions
        /// and raising no GraphChanged.
        /// </summary>
        private void Recalculate()
        {
            // times beyond their maximum can't be plotted
            if ((_AttackTime > _MaxAttackTime) || (_HoldTime > _MaxHoldTime) || (_ReleaseTime > _MaxReleaseTime))
            {
                return;
            }

            lock (_DataLock)
            {
                // Integer division gives each segment at most delta points; with 100 points delta
                // is 33, so a full-length release ends at point 99.
                var delta = (_NumPoints - 1) / 3;       // Amount each item is allocated in the plot

                double attackFrac = _MaxAttackTime == 0 ? 0 : _AttackTime/_MaxAttackTime;
                double holdFrac = _MaxHoldTime == 0 ? 0 : _HoldTime/_MaxHoldTime;
                double releaseFrac = _MaxReleaseTime == 0 ? 0 : _ReleaseTime/_MaxReleaseTime;

                // The 0.4 power widens short times. Half the maximum gives 0.5^0.4 ≈ 0.76, so with
                // delta 33 AttackPoint ≈ 25; a tenth gives ≈ 0.40 of delta.
                _AttackPoint = (Math.Pow(attackFrac, 0.4))*delta;
                _HoldPoint = _AttackPoint + (Math.Pow(holdFrac, 0.4) * delta);
                _ReleasePoint = _HoldPoint + (Math.Pow(releaseFrac, 0.4) * delta);

                for (int i = 0; i < NumPoints; i++)
                {
                    double value;

                    // Attack phase is 0 to 1
                    if (i < _AttackPoint)
                    {
                        // Reached only when 0 <= i < AttackPoint, so the divisor is never zero; a
                        // zero-length attack starts straight at 1.
                        value = i/_AttackPoint;
                    }
                    // then hold phase
                    else if (i <= _HoldPoint)
                    {
                        value = 1;
                    }
                    // then releasing to silence
                    else if (i <= _ReleasePoint)
                    {
                        // Reached only when HoldPoint < i <= ReleasePoint, so the divisor is
                        // positive; the value falls linearly to 0 at ReleasePoint.
                        value = (_ReleasePoint - i)/(_ReleasePoint - _HoldPoint);
                    }
                    // then silence
                    else
                    {
                        value = 0;
                    }

                    // Release plots show 1 - value, turning the envelope upside down.
                    if (PlotType == DynTimePlotType.Release)
                    {
                        value = 1 - value;
                    }

                    // PlotRange is 1, so stored values stay between 0 and 1.
                    _PlotValues[i] = value*PlotRange;
                }
            }

            // Raised after the lock is released, on the thread that made the change.
            GraphChanged?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Returns a copy, so callers may keep or modify it without touching the curve that later
        /// recalculations rewrite.
        /// </summary>
        public double[] GetPlotValueArray()
        {
            double[] plotValues;

            lock (_DataLock)
            {
                plotValues = new double[_PlotValues.Length];
                _PlotValues.CopyTo(plotValues, 0);
            }
            return plotValues;
        }

    }
}
