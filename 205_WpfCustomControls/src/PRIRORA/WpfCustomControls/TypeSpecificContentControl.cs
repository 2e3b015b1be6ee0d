using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A content control that shows an object with the data template its type is given (the setup menu's stage box
    /// pages, 150, show a channel's or a GPO's parameters in one). <see cref="WantedContent"/> is the object its owner
    /// asks it to show: once set, that object is the content shown; set to null, the control shows nothing.
    /// </summary>
    public class TypeSpecificContentControl : ContentControl
    {
        public static readonly DependencyProperty WantedContentProperty =
            DependencyProperty.Register(nameof(WantedContent), typeof(object), typeof(TypeSpecificContentControl),
                new FrameworkPropertyMetadata(null, OnWantedContentChanged));

        public object WantedContent
        {
            get { return GetValue(WantedContentProperty); }
            set { SetValue(WantedContentProperty, value); }
        }

        private static void OnWantedContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TypeSpecificContentControl)d).Content = e.NewValue;
        }
    }
}
