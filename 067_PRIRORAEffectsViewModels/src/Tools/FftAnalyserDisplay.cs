/*
 * Three display modes for an FFT analyser: centre/left, right, and right-left difference.
 */
namespace PRIRORA.Effects.ViewModels.Tools
{
    public enum FftAnalyserDisplay
    {
        CentreLeft,

        Right,

        RightLeftDifference,
    }
}
