using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// The container <see cref="PriroraListBox"/> makes for its items: a <see cref="ListBoxItem"/> that, pressed while
    /// it is already selected (when <see cref="ListBoxItem.Selected"/> is not raised again), raises
    /// <see cref="Reselected"/>, so its owner can act on the press all the same (150's path list shows the path's
    /// edit options on either).
    /// </summary>
    public class CapturingListBoxItem : ListBoxItem
    {
        public static readonly RoutedEvent ReselectedEvent =
            EventManager.RegisterRoutedEvent(nameof(Reselected), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(CapturingListBoxItem));

        public event RoutedEventHandler Reselected
        {
            add { AddHandler(ReselectedEvent, value); }
            remove { RemoveHandler(ReselectedEvent, value); }
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            var wasSelected = IsSelected;
            base.OnMouseLeftButtonDown(e);
            if (wasSelected && IsSelected)
            {
                RaiseEvent(new RoutedEventArgs(ReselectedEvent, this));
            }
        }
    }
}
