/*
 * A button that couples an IsChecked flag to its context menu in the same way as the
 * enum-selection button, but for an LED-switch view model. It adds a choice of which side the menu
 * opens on and a flag for showing the title. Clicks toggle IsChecked, and OnCheckedChanged opens
 * or closes the menu. The menu's Closed event, hooked by Init, resets IsChecked so the next click
 * reopens it. Each handler that reaches the menu first checks both the sender and the menu for
 * null.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public partial class MultiLedSwitchButtonView : ButtonView
    {
        /// <summary>
        /// Read only in OnCheckedChanged, where it picks the side of the button the menu opens on.
        /// </summary>
        public enum ContextMenuArrowPosition
        {
            Left,
            Right,
            TopRight,
        }

        /// <summary>
        /// Starts false, matching a closed menu.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(MultiLedSwitchButtonView), new PropertyMetadata(false));
        /// <summary>
        /// Defaults to true, so the title is shown unless turned off.
        /// </summary>
        public static readonly DependencyProperty ShowButtonTitleProperty = DependencyProperty.Register("ShowButtonTitle", typeof(bool), typeof(MultiLedSwitchButtonView), new PropertyMetadata(true));
        /// <summary>
        /// Defaults to Left, so the menu opens to the left of the button, as it does in the other
        /// views, unless this is changed.
        /// </summary>
        public static readonly DependencyProperty ArrowPositionProperty = DependencyProperty.Register("ArrowPosition", typeof(ContextMenuArrowPosition), typeof(MultiLedSwitchButtonView), new PropertyMetadata(ContextMenuArrowPosition.Left));
        public static readonly DependencyProperty MultiSwitchViewModelProperty = DependencyProperty.Register("MultiSwitchViewModel", typeof(IHasLedSwitchViewModels), typeof(MultiLedSwitchButtonView), new PropertyMetadata(null));
        /// <summary>
        /// Empty-string defaults keep content and title non-null until a value is set.
        /// </summary>
        public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register("ButtonContent", typeof(string), typeof(MultiLedSwitchButtonView), new PropertyMetadata(""));
        public static readonly DependencyProperty ButtonTitleProperty = DependencyProperty.Register("ButtonTitle", typeof(string), typeof(MultiLedSwitchButtonView), new PropertyMetadata(""));

        public bool IsChecked
        {
            get
            {
                return (bool)GetValue(IsCheckedProperty);
            }
            set
            {
                SetValue(IsCheckedProperty, value);
            }
        }
        public bool ShowButtonTitle
        {
            get
            {
                return (bool)GetValue(ShowButtonTitleProperty);
            }
            set
            {
                SetValue(ShowButtonTitleProperty, value);
            }
        }
        public ContextMenuArrowPosition ArrowPosition
        {
            get
            {
                return (ContextMenuArrowPosition)GetValue(ArrowPositionProperty);
            }
            set
            {
                SetValue(ArrowPositionProperty, value);
            }
        }
        public IHasLedSwitchViewModels MultiSwitchViewModel
        {
            get
            {
                return (IHasLedSwitchViewModels)GetValue(MultiSwitchViewModelProperty);
            }
            set
            {
                SetValue(MultiSwitchViewModelProperty, value);
            }
        }
        public string ButtonContent
        {
            get
            {
                return (string)GetValue(ButtonContentProperty);
            }
            set
            {
                SetValue(ButtonContentProperty, value);
            }
        }
        public string ButtonTitle
        {
            get
            {
                return (string)GetValue(ButtonTitleProperty);
            }
            set
            {
                SetValue(ButtonTitleProperty, value);
            }
        }
        public MultiLedSwitchButtonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click flips IsChecked once. False to true asks for the menu to open and true to
        /// false asks for it to close, once OnCheckedChanged runs.
        /// </summary>
        void Button_Clicked(object sender, RoutedEventArgs e)
        {
            ToggleChecked();
        }

        /// <summary>
        /// Unlike MultiEnumSelectionButtonView, this tolerates a sender that is not a
        /// PriroraButton, or a button without a menu, by doing nothing.
        /// </summary>
        protected void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            var button = (sender as PriroraButton);
            if (button != null)
            {
                var contextmenu = button.ContextMenu;
                if (contextmenu != null)
                {
                    if (IsChecked)
                    {
                        // Only Left maps to PlacementMode.Left, and every other value falls to
                        // Right. For example, ArrowPosition TopRight gives PlacementMode.Right,
                        // the same as Right.
                        contextmenu.Placement = ArrowPosition == ContextMenuArrowPosition.Left
                            ? PlacementMode.Left
                            : PlacementMode.Right;

                        contextmenu.IsOpen = true;
                    }
                    else
                    {
                        contextmenu.IsOpen = false;
                    }
                }
            }
        }

        /// <summary>
        /// Hooks Closed so that a menu closed by any means sets IsChecked false. With no menu, or a
        /// sender that is not a PriroraButton, nothing is hooked and IsChecked is never reset by a
        /// close. Each call adds one more handler.
        /// </summary>
        protected void Init(object sender, RoutedEventArgs e)
        {
            var button = sender as PriroraButton;
            if (button != null)
            {
                var contextmenu = button.ContextMenu;
                if (contextmenu != null)
                {
                    contextmenu.Closed += ContextMenu_OnClosed;
                }
            }
        }

        /// <summary>
        /// Runs after the menu has closed. Setting IsChecked false when it is already false is a
        /// no-op, so this does not loop with OnCheckedChanged closing the menu.
        /// </summary>
        protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
        }

        void ToggleChecked()
        {
            IsChecked = !IsChecked;
        }
    }
}
