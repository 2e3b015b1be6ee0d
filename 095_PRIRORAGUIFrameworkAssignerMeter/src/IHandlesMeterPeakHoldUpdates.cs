/*
 * Declares the interface that sets a peak-hold line's level, dimensions and drawing brush.
 */
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesMeterPeakHoldUpdates
    {
        void UpdatePeakHoldLevel(double peakHoldLevel);
        void UpdatePeakHoldDimensions(double width, double height);
        void UpdatePeakHoldLineBrush(Brush brush);
    }
}
