/*
 * Returns true for every FftOverlayControllerType except None and Path.
 */
namespace PRIRORA.NetworkTypes
{
    public static class FftAnalyserEx
    {
        public static bool IsControllerFxRackType(this FftOverlayControllerType type)
        {
            return type != FftOverlayControllerType.None && type != FftOverlayControllerType.Path;
        }
    }
}
