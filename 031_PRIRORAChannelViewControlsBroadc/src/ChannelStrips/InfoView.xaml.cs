/*
 * Code-behind for an info view that exposes InteropHatchingVisibility as a dependency property so
 * XAML can bind it. It defaults to Visible, so hatching shows unless something sets it otherwise.
 */
using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.ChannelView.Controls.Broadcast.ChannelStrips
{
    public partial class InfoView
    {
        public static readonly DependencyProperty InteropHatchingVisibilityProperty =
            DependencyProperty.Register("InteropHatchingVisibility", typeof(Visibility),
                typeof(InfoView), new PropertyMetadata(Visibility.Visible));

        public Visibility InteropHatchingVisibility
        {
            get => (Visibility)GetValue(InteropHatchingVisibilityProperty);
            set => SetValue(InteropHatchingVisibilityProperty, value);
        }

        public InfoView()
        {
            InitializeComponent();
        }
    }
}
