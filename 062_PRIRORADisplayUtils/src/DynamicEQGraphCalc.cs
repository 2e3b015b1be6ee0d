/*
 * Adapts a multi-band EQ calculator for dynamic EQ displays by keeping one cached composite curve.
 * Band updates are forwarded under a lock and, unless deferred, refresh the cache and raise
 * GraphChanged; readers get a clone of that cache.
 */
using System;
using PRIRORA.NetworkTypes;

namespace PRIRORA.DisplayUtils
{

    public class DynamicEQGraphCalc : PRIRORA.DisplayUtils.IMultiEQGraphCalc
    {
        private readonly MultiEQGraphCalc _MultiEQGraphCalc;
        private readonly EQGraphPlotType _PlotType;
        private readonly int _NumBands;
        private readonly object _DataLock = new object();

        private double[] _PlotValues;

        public DynamicEQGraphCalc(double minFreq, double maxFreq, int numPoints, int numBands, EQGraphPlotType plotType)
        {
            _NumBands = numBands;
            _PlotType = plotType;

            // One function per band; the gain and phase flags both come from the single plot type
            // fixed at construction.
            _MultiEQGraphCalc = new MultiEQGraphCalc(minFreq, maxFreq, numPoints, NumFunctions, _PlotType == EQGraphPlotType.db, _PlotType == EQGraphPlotType.phase, 180);

            _PlotValues = new double[numPoints];
        }

        /// <summary>
        /// Falls back to 0 if the inner calculator is null.
        /// </summary>
        public int NumPoints => _MultiEQGraphCalc?.NumPoints ?? 0;

        public int NumFunctions => _NumBands;

        public event EventHandler<GraphUpdateEventArgs> GraphChanged;
        /// <summary>
        /// Bands at or above the band count and null arguments are ignored. Passing false lets
        /// several bands change before a single UpdatePlotValues call.
        /// </summary>
        public void Update(int band, EQGraphValueEventArgs args, bool updatePlotValues = true)
        {
            lock (_DataLock)
            {
                if ((band < _NumBands) && (args != null))
                {
                    _MultiEQGraphCalc.Update(band, args);
                    if (updatePlotValues)
                    {
                        UpdatePlotValues();
                    }
                }
            }
        }

        public void UpdatePlotValues()
        {
             lock (_DataLock)
            {
                // Always requests in-circuit values of the stored plot type; GraphChanged is
                // raised while the lock is still held.
                _PlotValues = _MultiEQGraphCalc.GetPlotValueArray(true, _PlotType);
                GraphChanged?.Invoke(this, new GraphUpdateEventArgs());
             }
        }

        /// <summary>
        /// Both arguments are ignored; the result is a clone of the cached curve, all zeros until
        /// the first refresh.
        /// </summary>
        public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType)
        {
            lock (_DataLock)
            {
                return (double[])_PlotValues.Clone();
            }
        }

        public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType)
        {
            throw new NotImplementedException("Per-band Dynamic EQ graphs are not supported");
        }

        public double GetPoint(double frequency)
        {
            return _MultiEQGraphCalc.GetPoint(frequency);
        }
    }
}
