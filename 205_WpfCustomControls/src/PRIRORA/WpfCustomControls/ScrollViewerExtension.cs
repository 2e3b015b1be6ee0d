using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// Touch scrolling of a <see cref="ScrollViewer"/> (the setup menu's IO pages, 150): with
    /// <c>EnableMomentumScrolling</c> set, a finger pans the content in either direction and the content coasts on
    /// after the finger lifts, slowing down; cleared, the scroll viewer takes no panning.
    /// </summary>
    public static class ScrollViewerExtension
    {
        /// <summary>How fast coasting content slows down, in device-independent pixels per square millisecond.</summary>
        private const double MomentumDeceleration = 0.001;

        public static readonly DependencyProperty EnableMomentumScrollingProperty =
            DependencyProperty.RegisterAttached("EnableMomentumScrolling", typeof(bool), typeof(ScrollViewerExtension),
                new FrameworkPropertyMetadata(false, OnEnableMomentumScrollingChanged));

        public static bool GetEnableMomentumScrolling(DependencyObject element)
        {
            return (bool)element.GetValue(EnableMomentumScrollingProperty);
        }

        public static void SetEnableMomentumScrolling(DependencyObject element, bool value)
        {
            element.SetValue(EnableMomentumScrollingProperty, value);
        }

        private static void OnEnableMomentumScrollingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ScrollViewer scrollViewer)
            {
                bool enabled = (bool)e.NewValue;
                scrollViewer.PanningMode = enabled ? PanningMode.Both : PanningMode.None;
                scrollViewer.PanningDeceleration = MomentumDeceleration;
            }
        }
    }
}
