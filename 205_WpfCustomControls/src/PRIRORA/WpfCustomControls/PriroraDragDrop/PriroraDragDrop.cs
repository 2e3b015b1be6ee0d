using System.Windows;

namespace PRIRORA.WpfCustomControls.PriroraDragDrop
{
    /// <summary>
    /// The touch menus' drag and drop between elements, through attached properties.
    /// </summary>
    public static class PriroraDragDrop
    {
        /// <summary>
        /// True on an element while a drag from it is in progress; a view that scrolls by touch reads it to let
        /// the drag have the touch moves. False when no drag runs.
        /// </summary>
        public static readonly DependencyProperty IsDragOccurringProperty =
            DependencyProperty.RegisterAttached("IsDragOccurring", typeof(bool), typeof(PriroraDragDrop), new FrameworkPropertyMetadata(false));
    }
}
