/*
 * Declares the direction enum for drawing a bar mask and the interface that sets a meter bar's
 * level, size, draw direction, mask brush and background brush.
 */
using System.Windows.Media;

namespace PRIRORA.GUIFramework.Assigner.Meters
{
    public enum MaskDrawDirection
    {
        TopToBottom,
        BottomToTop,
        LeftToRight,
        RightToLeft
    };

    public interface IHandlesMeterBarUpdates
    {
        void UpdateMeterBarLevel(double newlevel);
        void UpdateMeterBarDimensions(double width, double height);
        void UpdateDrawDirection(MaskDrawDirection direction);
        void UpdateBarMaskBrush(Brush newBrush);
        void UpdateBarBgndBrush(Brush newBrush);
    }
};
