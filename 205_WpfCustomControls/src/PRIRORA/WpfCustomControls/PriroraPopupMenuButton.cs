using System;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace PRIRORA.WpfCustomControls
{
    /// <summary>
    /// A button that opens its <see cref="PopupMenu"/> beside it (the channel view's studio monitor source selection):
    /// a click flips <see cref="PriroraButton.Checked"/>, the menu is open exactly while the button is checked, and the
    /// menu closing (a press outside it) unchecks the button.
    /// </summary>
    public class PriroraPopupMenuButton : PriroraButton
    {
        public static readonly DependencyProperty PopupMenuProperty =
            DependencyProperty.Register(nameof(PopupMenu), typeof(Popup), typeof(PriroraPopupMenuButton),
                new FrameworkPropertyMetadata(null, OnPopupMenuChanged));

        public Popup PopupMenu
        {
            get { return (Popup)GetValue(PopupMenuProperty); }
            set { SetValue(PopupMenuProperty, value); }
        }

        protected override void OnClick()
        {
            base.OnClick();
            Checked = !Checked;
        }

        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (e.Property == CheckedProperty && PopupMenu != null)
            {
                PopupMenu.IsOpen = (bool)e.NewValue;
            }
        }

        private static void OnPopupMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = (PriroraPopupMenuButton)d;
            if (e.OldValue is Popup oldMenu)
            {
                oldMenu.Closed -= button.PopupMenu_Closed;
            }
            if (e.NewValue is Popup newMenu)
            {
                newMenu.PlacementTarget = button;
                newMenu.Closed += button.PopupMenu_Closed;
            }
        }

        private void PopupMenu_Closed(object sender, EventArgs e)
        {
            Checked = false;
        }
    }
}
