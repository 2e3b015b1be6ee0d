/*
 * Combines several EQGraphCalc curves, one per function, into one plot on a shared frequency axis
 * and point count. Update forwards new settings to one function's calculator under
 * calculationLocker_. GetPlotValueArray sums the curves of valid functions under the same lock,
 * optionally only those in circuit, and wraps summed phase afterwards. Update and SetFunctionValid
 * then raise GraphChanged with that function's index, so listeners can recompute just that one.
 */
using PRIRORA.NetworkTypes;
using System;
using System.Linq;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Calculates results for plotting EQ graphs for multiple functions and provides these for the 
    /// EQGraph object to display.
    /// 
    /// Frequency values are the same for all functions and plotted on a logarithmic axis.
    /// Each function keeps its own EQGraphCalc, and a function can be marked valid or invalid.
    /// When the plot values are requested, the results of the valid functions (optionally only those
    /// that are in circuit) are added together.
    /// 
    /// Subscribers to an event handler are notified after any functions are changed.
    /// </summary>
    public class MultiEQGraphCalc : IMultiEQGraphCalc
    {
        /// <summary>
        /// Held around each Update and curve read in this class, so a calculator's settings don't
        /// change while its curve is being read.
        /// </summary>
        private object calculationLocker_ = new object();
        private readonly int numFunctions_;
        private readonly EQGraphCalc[] EQGraphCalcs_;
        /// <summary>
        /// Every function starts valid; SetFunctionValid changes a flag without taking the lock.
        /// </summary>
        private readonly bool[] functionValid_;
        private EventHandler<GraphUpdateEventArgs> graphChanged_;

        public MultiEQGraphCalc(double minFreq, double maxFreq, int numPoints, int numFunctions, bool plotGain = true, bool plotPhase = false, double maxPlottedPhaseDegrees = 180.0)
        {
            numFunctions_ = numFunctions;
            
            EQGraphCalcs_ = new EQGraphCalc[numFunctions_];
            for (int n = 0; n < numFunctions_; n++)
            {
                // Each calculator gets the same frequency range, point count and phase limit, so
                // the shared properties and lookups below read from index 0.
                EQGraphCalcs_[n] = new EQGraphCalc(minFreq, maxFreq, numPoints, plotGain, plotPhase, maxPlottedPhaseDegrees, false);
            }

            functionValid_ = Enumerable.Repeat(true, numFunctions_).ToArray();
        }

        public double MinFreq => EQGraphCalcs_[0].MinFreq;

        public double MaxFreq => EQGraphCalcs_[0].MaxFreq;

        public int NumPoints => EQGraphCalcs_[0].NumPoints;

        public double MaxPlottedPhaseDegrees => EQGraphCalcs_[0].MaxPlottedPhaseDegrees;

        public int NumFunctions => numFunctions_;
        
        public void Update(int functionNum, EQGraphValueEventArgs graphValueEventArgs)
        {
            lock (calculationLocker_)
            {
                EQGraphCalcs_[functionNum].Update(graphValueEventArgs);
            }

            // Raised after the lock is released; the index lets listeners refresh only this
            // function.
            DistributeEvent(new GraphUpdateEventArgs(functionNum));
        }

        public void SetFunctionValid(int functionNum, bool functionValid)
        {
            functionValid_[functionNum] = functionValid;
            DistributeEvent(new GraphUpdateEventArgs(functionNum));
        }

        public double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            // Starts at zero, so a call that selects no function returns a flat curve at 0.
            var curvePlotPoints = new double[NumPoints];
            lock (calculationLocker_)
            {
                for (int n = 0; n < NumFunctions; n++)
                {
                    if (functionValid_[n])
                    {
                        bool inCircuitN = EQGraphCalcs_[n].GraphInCircuit();
                        if (!onlyInCircuit || inCircuitN)
                        {
                            var thisPlotPoints = EQGraphCalcs_[n].GetPlotValueArray(plotType);
                            for (int pp = 0; pp < NumPoints; pp++)
                            {
                                // Curves add point by point: +3 dB and -1 dB at one frequency give
                                // +2 dB, and phase in degrees adds the same way.
                                curvePlotPoints[pp] += thisPlotPoints[pp];
                            }
                        }
                    }
                }
            }

            if (plotType == EQGraphPlotType.phase)
            {
                // A sum of phases can exceed the plotted limit, so wrapping is done once on the
                // total rather than per function.
                EQGraphCalc.WrapPhaseValues(curvePlotPoints, MaxPlottedPhaseDegrees);
            }

            return curvePlotPoints;
        }

        public double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType = EQGraphPlotType.db)
        {
            double[] curvePlotPoints;
            lock (calculationLocker_)
            {
                // Circuit state and curve are read under one lock, so both come from the same
                // settings.
                inCircuit = EQGraphCalcs_[functionNum].GraphInCircuit();
                curvePlotPoints = EQGraphCalcs_[functionNum].GetPlotValueArray(plotType);
            }

            if (plotType == EQGraphPlotType.phase)
            {
                EQGraphCalc.WrapPhaseValues(curvePlotPoints, MaxPlottedPhaseDegrees);
            }

            return curvePlotPoints;
        }

        public event EventHandler<GraphUpdateEventArgs> GraphChanged
        {
            add => graphChanged_ += value;
            remove => graphChanged_ -= value;
        }

        public double GetPoint(double frequency)
        {
            // Frequency lookups use the first calculator because every function shares its axis.
            return EQGraphCalcs_[0].GetPoint(frequency);
        }

        public double GetOctaveWidth()
        {
            return EQGraphCalcs_[0].GetOctaveWidth();
        }

        private void DistributeEvent(GraphUpdateEventArgs eventArgs)
        {
            graphChanged_?.Invoke(this, eventArgs);
        }
    }
}
