/*
 * Declares the segmented meter interface: per-segment brushes and on/off states, a background
 * brush, a segment margin and overall dimensions.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public interface IHandlesSegmentedDawMeterUpdates
    {
        void UpdateSegmentBrushes(Brush[] segmentBrushes, Brush backgroundBrush);
        void UpdateSegmentLedStates(bool[] segmentStates);
        void UpdateSegmentMargin(Thickness thickness);
        void UpdateMeterDimensions(double width, double height);
    }
};
