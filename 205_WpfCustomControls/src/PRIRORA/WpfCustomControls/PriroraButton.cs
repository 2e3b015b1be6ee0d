using System.Windows;
using System.Windows.Controls;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The touch menus' button. <see cref="Checked"/> is a state the button's owner sets and clears (the surface
    /// lock's keys start checked and each press clears one); styles can show it through a trigger.
    /// </summary>
    public class PriroraButton : Button
    {
        public static readonly DependencyProperty CheckedProperty =
            DependencyProperty.Register(nameof(Checked), typeof(bool), typeof(PriroraButton), new FrameworkPropertyMetadata(false));

        public bool Checked
        {
            get { return (bool)GetValue(CheckedProperty); }
            set { SetValue(CheckedProperty, value); }
        }

        /// <summary>
        /// Raised on this button each time <see cref="Checked"/> changes, whoever changed it.
        /// </summary>
        public static readonly RoutedEvent CheckedChangedEvent =
            EventManager.RegisterRoutedEvent(nameof(CheckedChanged), RoutingStrategy.Direct, typeof(RoutedEventHandler), typeof(PriroraButton));

        public event RoutedEventHandler CheckedChanged
        {
            add { AddHandler(CheckedChangedEvent, value); }
            remove { RemoveHandler(CheckedChangedEvent, value); }
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == CheckedProperty)
            {
                RaiseEvent(new RoutedEventArgs(CheckedChangedEvent, this));
            }
        }
    }
}
