/*
 * Computes horizontal positions for a five-stage time graph (delay, rise, on, hold, fall). Each
 * stage's value is divided by its maximum and compressed by a power of 0.3. The positions are
 * running totals of these shares, divided by the number of stages. SetMax and SetValue update
 * under a lock, recalculate only on a real change and then raise PlotDataChanged. ToYPosition
 * gives each stage's vertical level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PRIRORA.DisplayUtils.Graphs
{
    public static class AfvTimeGraphCalcExtensions
    {
        /// <summary>
        /// DelayTime and FallTime sit at level 0, and the other stages at level 1.
        /// </summary>
        public static double ToYPosition(this AfvTimeGraphCalc.Parameter parameter)
        {
            switch (parameter)
            {
                case AfvTimeGraphCalc.Parameter.DelayTime:
                case AfvTimeGraphCalc.Parameter.FallTime:
                    {
                        return 0.0;
                    }
            }
            return 1.0;
        }
    }

    public class AfvTimeGraphCalc
    {
        private const double _proportionOfTotalRange = 0.3;

        private readonly object _lock = new object();

        public AfvTimeGraphCalc()
        {
        }

        /// <summary>
        /// Declaration order of Parameter sets both the order of accumulation and the left-to-right
        /// order of the points.
        /// </summary>
        public static readonly IEnumerable<Parameter> AllParameters = Enum.GetValues(typeof(Parameter)).Cast<Parameter>();

        private readonly IDictionary<Parameter, double> _percentOfTotalRange = AllParameters.ToDictionary(p => p, p => 0.0);
        private readonly IDictionary<Parameter, double> value = AllParameters.ToDictionary(p => p, p => 0.0);
        private readonly IDictionary<Parameter, double> _max = AllParameters.ToDictionary(p => p, p => 1.0);

        public event EventHandler PlotDataChanged;

        public void SetMax(Parameter parameter, double max)
        {
            // Negative maxima are ignored silently.
            if (max < 0.0) return;

            var changed = false;
            lock (_lock)
            {
                if (!_max[parameter].Equals(max))
                {
                    _max[parameter] = max;
                    changed = true;
                }
            }

            if (changed)
            {
                CalculatePoints();
            }
        }

        public void SetValue(Parameter parameter, double value)
        {
            // Negative values are ignored silently.
            if (value < 0.0) return;

            var changed = false;
            lock (_lock)
            {
                if (!this.value[parameter].Equals(value))
                {
                    this.value[parameter] = value;
                    changed = true;
                }
            }

            if (changed)
            {
                CalculatePoints();
            }
        }

        private void CalculatePoints()
        {
            lock (_lock)
            {
                var totalFunctions = 0.0;

                foreach (var parameter in AllParameters)
                {
                    var functionValue = value[parameter];
                    var max = _max[parameter];
                    // Each stage adds (value/max)^0.3, or 0 when max is 0. With every value at its
                    // max, each term is 1 and the positions are 0.2, 0.4, 0.6, 0.8 and 1.0. Half
                    // of max adds about 0.812, and values above max add more than 1.
                    totalFunctions += max.Equals(0.0) ? 0.0 : Math.Pow(functionValue / max, _proportionOfTotalRange);
                    _percentOfTotalRange[parameter] = totalFunctions / AllParameters.Count();
                }
            }

            // Raised outside the lock so that handlers can call back into this object.
            PlotDataChanged?.Invoke(this, EventArgs.Empty);
        }

        public double GetXPosition(Parameter parameter)
        {
            return _percentOfTotalRange[parameter];
        }

        public enum Parameter
        {
            DelayTime,
            RiseTime,
            OnTime,
            HoldTime,
            FallTime,
        }
    }
}
