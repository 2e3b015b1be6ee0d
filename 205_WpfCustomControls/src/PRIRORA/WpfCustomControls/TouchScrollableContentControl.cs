using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A content control whose content scrolls under a finger: a <see cref="ScrollViewer"/> that pans on touch.
    /// A view that drags items inside it marks the touch moves of a drag handled (PreviewTouchMove), so the drag
    /// goes on instead of the content scrolling.
    /// </summary>
    public class TouchScrollableContentControl : ScrollViewer
    {
        static TouchScrollableContentControl()
        {
            PanningModeProperty.OverrideMetadata(typeof(TouchScrollableContentControl), new FrameworkPropertyMetadata(PanningMode.Both));
        }
    }
}
