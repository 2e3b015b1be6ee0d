/*
 * Declares the interface that TrafficLightMeterRenderer implements: orientation, size, and the
 * brush and opacity of each of its closed, transition and open rectangles.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public interface IHandlesTrafficLightMeterUpdates
    {
        void UpdateOrientation(Orientation meterOrientation);
        void UpdateMeterDimensions(double width, double height);
        void UpdateRectangleBrushes(Brush closedBrush, Brush transitionBrush, Brush openBrush);
        void UpdateRectangleOpacities(double closedOpacity, double transitionOpacity, double openOpacity);
    }
}
