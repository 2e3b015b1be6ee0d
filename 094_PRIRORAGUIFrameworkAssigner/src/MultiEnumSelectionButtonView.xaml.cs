/*
 * A button whose IsChecked flag and context menu are kept in step. A click toggles the flag.
 * OnCheckedChanged opens the menu when the flag is true and closes it when the flag is false. The
 * menu's Closed event, hooked by Init, clears the flag again so the next click reopens the menu.
 * None of these handlers is subscribed in this code, so they rely on being attached from outside
 * it. Init must run before a menu closed on its own can reset IsChecked.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PRIRORA.UIFramework.Assigner;
using PRIRORA.WpfCustomControls;

namespace PRIRORA.GUIFramework.Assigner
{
    [StyleTypedProperty(StyleTargetType = typeof(TouchContextMenu), Property = "ContextMenuStyle")]
    public partial class MultiEnumSelectionButtonView : ButtonView
    {
        /// <summary>
        /// Starts false, matching a closed menu. It is the one state shared by the click,
        /// checked-change and menu-closed handlers.
        /// </summary>
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.Register("IsChecked", typeof(bool), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(false));
        public static readonly DependencyProperty MultiEnumSelectionViewModelProperty = DependencyProperty.Register("MultiEnumSelectionViewModel", typeof(IHasEnumSelectionViewModels), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(null));
        /// <summary>
        /// Empty-string defaults keep the title and content non-null until a value is set.
        /// </summary>
        public static readonly DependencyProperty ButtonTitleProperty = DependencyProperty.Register("ButtonTitle", typeof(string), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(""));
        public static readonly DependencyProperty ButtonContentProperty = DependencyProperty.Register("ButtonContent", typeof(string), typeof(MultiEnumSelectionButtonView), new PropertyMetadata(""));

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
        public IHasEnumSelectionViewModels MultiEnumSelectionViewModel
        {
            get
            {
                return (IHasEnumSelectionViewModels)GetValue(MultiEnumSelectionViewModelProperty);
            }
            set
            {
                SetValue(MultiEnumSelectionViewModelProperty, value);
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

        public MultiEnumSelectionButtonView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each click flips IsChecked once: false to true asks for the menu to open, and true to
        /// false asks for it to close, once OnCheckedChanged runs.
        /// </summary>
        void Button_Clicked(object sender, RoutedEventArgs e)
        {
            ToggleChecked();
        }

        /// <summary>
        /// IsChecked drives the menu: true opens it to the left of the button, false closes it. The
        /// sender is cast without a null check, so this handler must only be attached to a
        /// PriroraButton that has a ContextMenu.
        /// </summary>
        protected void OnCheckedChanged(object sender, RoutedEventArgs e)
        {
            if (IsChecked)
            {
                var button = (sender as PriroraButton);
                button.ContextMenu.Placement = PlacementMode.Left;
                button.ContextMenu.IsOpen = true;
            }
            else
            {
                var button = (sender as PriroraButton);
                button.ContextMenu.IsOpen = false;
            }
        }

        void ToggleChecked()
        {
            IsChecked = !IsChecked;
        }

        /// <summary>
        /// Subscribes to the menu's Closed event so that a menu closed by any means clears
        /// IsChecked. Without this, IsChecked would stay true after such a close, and the next
        /// click would set it false instead of reopening the menu. Like OnCheckedChanged, it
        /// assumes the sender is a PriroraButton with a ContextMenu. Each call adds one more
        /// subscription.
        /// </summary>
        protected void Init(object sender, RoutedEventArgs e)
        {
            var button = sender as PriroraButton;
            button.ContextMenu.Closed += ContextMenu_OnClosed;
        }

        /// <summary>
        /// Setting false when the flag is already false changes nothing, so a close requested by
        /// OnCheckedChanged does not toggle the state back.
        /// </summary>
        protected void ContextMenu_OnClosed(object sender, RoutedEventArgs e)
        {
            IsChecked = false;
        }
    }
}
