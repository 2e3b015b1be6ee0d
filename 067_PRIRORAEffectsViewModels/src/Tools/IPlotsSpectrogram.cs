/*
 * Contract for a spectrogram plot that draws rows of dB values, clears itself, and reports whether
 * it can plot.
 */
using System.Runtime.CompilerServices;

namespace PRIRORA.Effects.ViewModels.Tools
{
    public interface IPlotsSpectrogram
    {
        void DrawRows( int numRows, double[] dbVals, bool restoring );
        void ClearPlot();

        bool IsAbleToPlot();
    }

}
