using System;
using System.Collections.Generic;
using System.Linq;
using PRIRORA.UtilsLib;
using PRIRORA.UtilsLib.Ranges;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Abstract class for calculating details of plots for graphs showing inputs vs outputs,
    /// intended for graphs showing the characteristics for dynamic EQ, companders and limiters.
    /// All in dB.
    /// </summary>
    public abstract class DynGraphCalc
    {
        private readonly object _DataLock = new object();

        private int _NumPoints;

        private double _Threshold;
        private double _Knee;

        private double _ThresholdPosition;
        private double _ThresholdKneeStartPos;
        private double _ThresholdKneeEndPos;

        /// <summary>
        /// The range of values plotted, on the 'x' axis, always starting at zero.
        /// Not threshold/knee range.
        /// </summary>
        private double _PlotInputRange;
        private double _DbPerPoint;

        private IReadOnlyList<double> _PlotValues;
        private IReadOnlyList<double> _PlotInputLevels;

        public event EventHandler GraphChanged;

        protected DynGraphCalc(double plotInputRange)
        {
            PlotInputRange = plotInputRange;
            Threshold = 0;
            Knee = 0;
            ThresholdPosition = 0;
            ThresholdKneeStartPos = 0;
            ThresholdKneeEndPos = 0;
        }

        /// <summary>
        /// The number of points displayed by the graph.
        /// </summary>
        public int NumPoints
        {
            get => _NumPoints;
            protected set => _NumPoints = value;
        }

        protected double Threshold
        {
            get => _Threshold;
            set => _Threshold = value;
        }

        protected double Knee
        {
            get => _Knee;
            set => _Knee = value;
        }

        /// <summary>
        /// The point where the plot reaches the threshold.
        /// This position is specified as a floating point value, as an actual location within the graph.
        /// See <see cref="ThresholdPoint"/> for an integer point.
        /// </summary>
        public double ThresholdPosition
        {
            get => _ThresholdPosition;
            protected set => _ThresholdPosition = value;
        }

        /// <summary>
        /// The point where the knee starts.
        /// This position is specified as a floating point value, as an actual location within the graph.
        /// See <see cref="ThresholdKneeStartPoint"/> for an integer point.
        /// </summary>
        protected double ThresholdKneeStartPos
        {
            get => _ThresholdKneeStartPos;
            set => _ThresholdKneeStartPos = value;
        }

        /// <summary>
        /// The point where the knee ends.
        /// This position is specified as a floating point value, as an actual location within the graph.
        /// See <see cref="ThresholdKneeEndPoint"/> for an integer point.
        /// </summary>
        protected double ThresholdKneeEndPos
        {
            get => _ThresholdKneeEndPos;
            set => _ThresholdKneeEndPos = value;
        }

        /// <summary>
        /// The range of values displayed, along the 'x' axis.
        /// </summary>
        public double PlotInputRange
        {
            get => _PlotInputRange;
            protected set => _PlotInputRange = value;
        }

        /// <summary>
        /// Calculated value of the minimum value shown on the graph
        /// (the left edge of the plot). Unit is dB.
        /// </summary>
        public double MinLevelPlotted => -PlotInputRange;

        /// <summary>
        /// The amount shown in dB for each point on the X-Axis.
        ///
        /// Calculated value.
        /// </summary>
        protected double DbPerPoint
        {
            get => _DbPerPoint;
            private set => _DbPerPoint = value;
        }

        protected IReadOnlyList<double> PlotValues
        {
            get => _PlotValues;
            private set => _PlotValues = value;
        }

        protected IReadOnlyList<double> PlotInputLevels
        {
            get => _PlotInputLevels;
            private set => _PlotInputLevels = value;
        }

        protected object DataLock => _DataLock;

        /// <summary>
        /// Calculated position along the x-axis where the line shows the
        /// threshold value, as an integer point.
        /// </summary>
        public int ThresholdPoint => RoundAndLimit(ThresholdPosition);

        /// <summary>
        /// Calculated position along the x-axis where the knee starts, as an integer point.
        /// </summary>
        public int ThresholdKneeStartPoint => RoundAndLimit(ThresholdKneeStartPos);

        /// <summary>
        /// Calculated position along the x-axis where the knee ends, as an integer point.
        /// </summary>
        public int ThresholdKneeEndPoint => RoundAndLimit(ThresholdKneeEndPos);

        /// <summary>
        /// Floors rather than rounds, so 12.9 gives point 12, then clamps to 0..NumPoints-1.
        /// </summary>
        protected int RoundAndLimit(double xPos) => RangeLimitHelper.RangeLimit(Convert.ToInt32(Math.Floor(xPos)), 0, NumPoints - 1);

        public void SetNumPoints(int numPoints)
        {
            lock (DataLock)
            {
                NumPoints = numPoints;
                // Each point spans an equal share of the input range. For example, a range of 60
                // dB over 61 points gives 1 dB per point. A single point divides by zero and gives
                // infinity.
                DbPerPoint = PlotInputRange / (numPoints - 1);

                // The old plot values are discarded because their length no longer matches
                // NumPoints.
                PlotValues = Array.AsReadOnly(new double[NumPoints]);
                PlotInputLevels = CalculateInputLevels();
            }

            // Replot runs outside the lock, so GraphChanged handlers are not called while the lock
            // is held.
            Replot();
        }

        protected void SetNewPlotValues(double[] newValues)
        {
            lock (DataLock)
            {
                PlotValues = Array.AsReadOnly(newValues);
            }
        }

        public double[] GetPlotValueArray()
        {
            double[] plotValues;

            lock (DataLock)
            {
                plotValues = new double[PlotValues.Count];
                PlotValues.ToArray().CopyTo(plotValues, 0);
            }

            return plotValues;
        }

        protected void SetValues(bool forceReplot, double? threshold = null, double? knee = null)
        {
            bool replot = forceReplot;

            lock (DataLock)
            {
                if (threshold != null)
                {
                    // A replot is needed only when a value actually changes, unless forceReplot is
                    // set.
                    replot |= threshold.Value != Threshold;
                    Threshold = threshold.Value;
                }
                if (knee != null)
                {
                    replot |= knee.Value != Knee;
                    Knee = knee.Value;
                }
            }
            // Replot runs after the lock is released, so that GraphChanged handlers do not run
            // while the lock is held.
            if (replot)
            {
                Replot();
            }
        }

        private void Replot()
        {
            // The threshold is mapped from dB to an x position. For example, with a 60 dB range
            // and 1 dB per point, a threshold of -20 dB gives position 40.
            ThresholdPosition = (Threshold - MinLevelPlotted) / DbPerPoint;
            // The knee is centred on the threshold. For example, a 10 dB knee at 1 dB per point
            // starts 5 points below the threshold and ends 5 points above it.
            ThresholdKneeStartPos = ThresholdPosition - (Knee / (2 * DbPerPoint));
            ThresholdKneeEndPos = ThresholdPosition + (Knee / (2 * DbPerPoint));

            // Subclasses compute their values after the threshold and knee positions are set, so
            // they can rely on those positions.
            CalculatePlotData();

            GraphChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Input level in dB at a position along the x-axis.
        /// </summary>
        /// <param name="inputPosition">A position in the plotted data.</param>
        /// <returns>The input level in dB corresponding to that position.</returns>
        protected double GetInputLevel(double inputPosition)
        {
            // Position 0 is the left edge, at -PlotInputRange dB, and the last point is 0 dB.
            return MinLevelPlotted + (inputPosition * DbPerPoint);
        }

        private IReadOnlyList<double> CalculateInputLevels()
        {
            var inputLevels = new double[NumPoints];
            for (int i = 0; i < NumPoints; i++)
            {
                inputLevels[i] = GetInputLevel(i);
            }

            return Array.AsReadOnly(inputLevels);
        }

        protected abstract void CalculatePlotData();

        public abstract double CalculateOutputValueDb(double inputPosition);
    }
}
