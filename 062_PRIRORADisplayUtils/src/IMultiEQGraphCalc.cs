using System;

namespace PRIRORA.DisplayUtils
{
    /// <summary>
    /// Every array returned here holds NumPoints values. Callers must re-read NumFunctions after
    /// GraphChanged rather than cache it, because the function count can change at run time.
    /// functionNum is expected to be less than NumFunctions.
    /// </summary>
    public interface IMultiEQGraphCalc
    {
        /// <summary>
        /// The number of equalizer functions that can be drawn, may vary at run-time and is not known statically.
        /// </summary>
        int NumFunctions { get; }

        /// <summary>
        /// Sent when any of the functions changes
        /// </summary>
        event EventHandler<GraphUpdateEventArgs> GraphChanged;

        /// <summary>
        /// Compute equalizer data of required type to construct y-axis collection of points for all functions
        /// </summary>
        double[] GetPlotValueArray(bool onlyInCircuit, EQGraphPlotType plotType);

        /// <summary>
        /// Compute equalizer output of required type for specific function. Includes inCircuit return value to indicate if equalizer function 
        /// is inCircuit inCircuit, inCircuit generally used to adjust colors as inCircuit crossovers could switch off several function inCircuit 
        /// the same time and would be hard to identify, could also be used to hide unused functions.
        /// </summary>
        /// <param name="functionNum">the function to test</param>
        /// <param name="inCircuit">the state of the function at the time of computation</param>
        double[] GetSinglePlotValueArray(int functionNum, out bool inCircuit, EQGraphPlotType plotType);

        /// <summary>
        /// Total points available in the arrays returned by GetPlotValueArray() and GetSinglePlotValueArray()
        /// </summary>
        int NumPoints { get; }

        /// <summary>
        /// Return a specific data point. This is useful for making the lines start at the bottom of the graph
        /// </summary>
        double GetPoint(double frequency);
    }
}
