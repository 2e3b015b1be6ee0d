/*
 * Declares the on/off indicator interface: its state, background and text brushes and text for the
 * on and off states, font settings and render dimensions.
 */
using System.Windows;
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters.MeterVisuals
{
    public interface IHandlesOnOffIndicatorUpdates
    {
        void UpdateIndicatorState(bool on);
        void UpdateBrushes(Brush onBgndBrush, Brush offBgndBrush, Brush onTextBrush, Brush offTextBrush);
        void UpdateFontParameters(FontFamily family, FontWeight weight, FontStyle fontStyle, double fontSize);
        void UpdateRenderDimensions(double width, double height);
        void UpdateIndicatorText(string onText, string offText);
    }
};
