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

        /// <summary>
        /// What a click does besides raising Click and running the command (the setup menu's IO pages, 150): nothing
        /// more (<see cref="AutoClickMode.None"/>), open the button's context menu beside it
        /// (<see cref="AutoClickMode.Auto"/>), or flip <see cref="Checked"/> (<see cref="AutoClickMode.Alternate"/>).
        /// </summary>
        public static readonly DependencyProperty AutoClickProperty =
            DependencyProperty.Register(nameof(AutoClick), typeof(AutoClickMode), typeof(PriroraButton), new FrameworkPropertyMetadata(AutoClickMode.None));

        public AutoClickMode AutoClick
        {
            get { return (AutoClickMode)GetValue(AutoClickProperty); }
            set { SetValue(AutoClickProperty, value); }
        }

        /// <summary>
        /// The name (or character code) of the small symbol the button's template shows (150: Refresh, Settings,
        /// Actions, OnlineHelp); null for none.
        /// </summary>
        public static readonly DependencyProperty SmallSymbolProperty =
            DependencyProperty.Register(nameof(SmallSymbol), typeof(string), typeof(PriroraButton), new FrameworkPropertyMetadata(null));

        public string SmallSymbol
        {
            get { return (string)GetValue(SmallSymbolProperty); }
            set { SetValue(SmallSymbolProperty, value); }
        }

        /// <summary>
        /// Whether the button's text is to be translated; names and numbers it shows as they are are not (150).
        /// </summary>
        public static readonly DependencyProperty IsLocalizableProperty =
            DependencyProperty.Register(nameof(IsLocalizable), typeof(bool), typeof(PriroraButton), new FrameworkPropertyMetadata(true));

        public bool IsLocalizable
        {
            get { return (bool)GetValue(IsLocalizableProperty); }
            set { SetValue(IsLocalizableProperty, value); }
        }

        /// <summary>
        /// Raised (bubbling) when the button is clicked or tapped twice within the system's double-click time (031's
        /// channel strip opens the details of the strip whose context button is tapped twice).
        /// </summary>
        public static readonly RoutedEvent DoubleTapEvent =
            EventManager.RegisterRoutedEvent(nameof(DoubleTap), RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PriroraButton));

        public event RoutedEventHandler DoubleTap
        {
            add { AddHandler(DoubleTapEvent, value); }
            remove { RemoveHandler(DoubleTapEvent, value); }
        }

        protected override void OnPreviewMouseLeftButtonDown(System.Windows.Input.MouseButtonEventArgs e)
        {
            base.OnPreviewMouseLeftButtonDown(e);
            // Touches are promoted to mouse presses, so a double tap counts its clicks here too.
            if (e.ClickCount == 2)
            {
                RaiseEvent(new RoutedEventArgs(DoubleTapEvent, this));
            }
        }

        protected override void OnClick()
        {
            base.OnClick();
            switch (AutoClick)
            {
                case AutoClickMode.Auto:
                    if (ContextMenu != null)
                    {
                        ContextMenu.PlacementTarget = this;
                        ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
                        ContextMenu.IsOpen = true;
                    }
                    break;
                case AutoClickMode.Alternate:
                    Checked = !Checked;
                    break;
            }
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
